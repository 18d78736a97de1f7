/*
 * Offers to finish a timed delivery early in exchange for hard money. Init merges the delivery
 * time with a per-second tick. On each update it closes the window when the time is unset or
 * already past, and otherwise recomputes Cost, which PostInject mirrors into the cost text. The
 * "do" subject either spends the cost and expires the delivery, or opens the more-money window.
 * Init's subscriptions live in ConnectionCollector until Close.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UniRx;
using UnityEngine.UI;
using Zenject;

public class SpeedUpWindow : WindowBase
{
	[Inject]
	public BottomPanel BottomPanel;
		
	[Inject("speed_up_close")]
	public Subject<Unit> CloseSubject;
	
	[Inject]
	public WindowManager WindowManager;
	
	[Inject("speed_up_do")]
	public Subject<Unit> Do;

	[NonSerialized]
	public Cell<float> Cost = new Cell<float>();

	[Inject("speed_up_cost")]
	public Text SpeedUpCost;

	[Inject]
	public GameController GameController;
	
	private ConnectionCollector ConnectionCollector = new ConnectionCollector();

	[Inject]
	public Message Message;

	[Inject]
	public TableButtons TableButtons;

	[NonSerialized, Inject]
	public GlobalStat GlobalStat;

	public int[] a;

	[PostInject]
	protected override void PostInject()
	{
		base.PostInject();
		CloseSubject.Subscribe(_ => { Close(); });
		Cost.Bind(f => { SpeedUpCost.text = f.ToString(); });
	}

	public void Init(Cell<DateTime> deliveryTime)
	{
		this.ConnectionCollector.add = deliveryTime.Merge(
			GameController.secondTaktGenerator, 
			(time, tick) => new UniRx.Tuple<DateTime, Int64>(time, tick)).Bind(t =>
		{
			DateTime timeValue = deliveryTime.value;
			// Zero ticks is the default DateTime, so a delivery with no time set closes the window
			// too.
			if (timeValue.Ticks == 0 || timeValue <= DateTime.Now)
			{
				this.Close();
			}
			else
			{
				Cost.value =
					CalculateCost(timeValue);
			}
		});
		this.ConnectionCollector.add = Do.Subscribe(_ =>
		{
			Debug.Log("Category " + this.BottomPanel.Botname + " ID " + (this.GlobalStat.buttonID + 1) + " UPGLVL " + (this.GlobalStat.UPGLvl + 1));
		    
		    if (GlobalStat.hardMoney.value >= Cost.value)
		    {
		        GlobalStat.hardMoney.value -= Cost.value;
		        // One second in the past makes the bound handler above treat the delivery as
		        // finished.
		        deliveryTime.value = DateTime.Now.AddSeconds(-1);
		        AnalyticsController.Instance.CrystalDec("SpeedUp", LocalizationManager.GetEngLocString(GlobalStat.ButtonTitleId), BottomPanel.Botname, (GlobalStat.buttonID + 1).ToString(), (GlobalStat.UPGLvl + 1).ToString(), Convert.ToDouble(SpeedUpCost.text));
		    }
		    else
		    {
		        var w = FindObjectOfType<WindowManager>();

                MoreMoneyWindow mmw = w.GetWindow<MoreMoneyWindow>();
                
                // Picks the first pack from 1 to 4 whose threshold exceeds the cost; if none does,
                // the window is shown without Init.
                for (int i = 1; i < 5; i++)
                {
                    if (Cost.value < GlobalStat.hardPacks[i])
                    {
                        mmw.Init(i);
                        break;
                    }
                }
                
                w.ShowWindow(mmw);
            }
		    Close();
		});
	}

    private void SendPurchise()
	{
		for (int i = 1; i < 5; i++)
		{
			if (Cost.value < GlobalStat.hardPacks[i])
			{
				if (GameController.CheckInternetMain())
				{
					this.TableButtons.OpenIabRequest("HARD_PACK" + i);
				}
				break;
			}
		}
	}

	public static int CalculateCost(DateTime currentTime)
	{
		var forMinutes = (currentTime - DateTime.Now).TotalMinutes + 1;
		// With 30 minutes left, forMinutes is 31, (31/60)^(2/3)≈0.644, ×60≈38.6, +25≈63.6, floored
		// to 63.
		var cost = Mathf.FloorToInt(25f + Mathf.Pow((float) forMinutes / 60, 2f / 3f) * 60);
		return cost;
	}

    public override void Close()
    {
        // Disconnecting first stops the per-second tick from updating Cost after the window has
        // closed.
        this.ConnectionCollector.DisconnectAll();
        base.Close();
    }
}
