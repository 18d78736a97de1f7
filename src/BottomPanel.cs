/*
 * Highlights the bottom bar tab that matches the table view selected in TableButtons, checking it
 * every frame. When GuiController hides the table, Update first resets the selection to Unknow, so
 * all tabs and the panel's own image go back to white. Each open method tints its chosen tab white
 * and tints the other three tabs and this panel's Image gray. Botname records a label for the
 * current state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class BottomPanel : MonoBehaviour
{
    [Inject] 
    public TutorialArrow TutorialArrow;
    
    [Inject] 
    public TutorialPlayer TutorialPlayer;
    
    [Inject] 
    public GlobalStat GlobalStat;
    
    [Inject] 
    public TableButtons TableButtons;

    [Inject] 
    public GuiController GuiController;

    [Inject] 
    public GameController GameController;

    /// <summary>
    /// Each tab object must carry an Image component, because the open methods call
    /// GetComponent&lt;Image&gt; on all four every frame.
    /// </summary>
    public GameObject bottomCase;
    public GameObject bottomSafe;
    public GameObject bottomAbacus;
    public GameObject bottomToilet;

    public GameObject settingMenu;

    public	string	Botname;	

    void Update()
    {
        // The reset comes before the switch, so a hidden table always reaches the Unknow branch in
        // the same frame.
        if (!GuiController.ShowTable.Value)
        {
            TableButtons.StatusTableButtons.Value = TableButtons.StatkaPoTableViev.Unknow;
        }
        
        switch (TableButtons.StatusTableButtons.Value)
        {
            case TableButtons.StatkaPoTableViev.Bill:
                AbacusOpen();
                Botname="Building";
                break;

            case TableButtons.StatkaPoTableViev.Donate:
                ToiletOpen();
                Botname="Donate";
                break;

            case TableButtons.StatkaPoTableViev.Safe:
                SafeOpen();
                Botname="Reputation";
                break;

            case TableButtons.StatkaPoTableViev.Passive:
                CaseOpen();
                Botname="Business";
                break;

            case TableButtons.StatkaPoTableViev.Unknow:
                allClose();
                Botname="MainScreen";
                break;

            default:
                // Any StatkaPoTableViev value without a case above throws from Update on every
                // frame, so a new enum member needs its own branch here.
                throw new ArgumentOutOfRangeException();
        }
    }

    public void ToiletOpen()
    {
        bottomCase.GetComponent<Image>().color = Color.gray;
        bottomAbacus.GetComponent<Image>().color = Color.gray;			
        bottomSafe.GetComponent<Image>().color = Color.gray;			
        bottomToilet.GetComponent<Image>().color = Color.white;			
        // While any tab is open, the panel's own Image stays gray; only allClose turns it white.
        GetComponent<Image>().color = Color.gray;
    }

    public void CaseOpen()
    {
        bottomCase.GetComponent<Image>().color = Color.white;
        bottomAbacus.GetComponent<Image>().color = Color.gray;			
        bottomSafe.GetComponent<Image>().color = Color.gray;			
        bottomToilet.GetComponent<Image>().color = Color.gray;			
        GetComponent<Image>().color = Color.gray;
    }

    public void SafeOpen()
    {
        bottomCase.GetComponent<Image>().color = Color.gray;
        bottomAbacus.GetComponent<Image>().color = Color.gray;			
        bottomSafe.GetComponent<Image>().color = Color.white;			
        bottomToilet.GetComponent<Image>().color = Color.gray;			
        GetComponent<Image>().color = Color.gray;
    }

    public void AbacusOpen()
    {
        bottomCase.GetComponent<Image>().color = Color.gray;
        bottomAbacus.GetComponent<Image>().color = Color.white;			
        bottomSafe.GetComponent<Image>().color = Color.gray;			
        bottomToilet.GetComponent<Image>().color = Color.gray;			
        GetComponent<Image>().color = Color.gray;
    }

    public void allClose()
    {
        // With nothing selected, every tab and the panel are white, whereas each open method grays
        // all but one tab.
        bottomCase.GetComponent<Image>().color = Color.white;
        bottomAbacus.GetComponent<Image>().color = Color.white;			
        bottomSafe.GetComponent<Image>().color = Color.white;			
        bottomToilet.GetComponent<Image>().color = Color.white;			
        GetComponent<Image>().color = Color.white;
    }
		
}
