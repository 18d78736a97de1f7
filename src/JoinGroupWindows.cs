/*
 * Once injected, listens on two named subjects: the close subject hides the window, and the do
 * subject calls BarygaVkController.JoinGroup and then hides it.
 */
using UniRx;
using UnityEngine;
using Zenject;

public class JoinGroupWindows : WindowBase
{
    [Inject] public BottomPanel BottomPanel;
    [Inject("j_up_close")]public Subject<Unit> CloseSubject;
    [Inject("j_up_do")]public Subject<Unit> Do;
    [Inject]public Message Message;
    [Inject] private BarygaVkController BarygaVkController;

    [PostInject]
    protected override void PostInject()
    {
        CloseSubject.Subscribe(_ =>
        {
            Closes();
        });
        Do.Subscribe(_ =>
        {
            AraJoinGroup();
        });
    }

    public void AraJoinGroup()
    {
        BarygaVkController.JoinGroup();
        Closes();
    }

    public void Closes()
    {
        Debug.Log("Closed");
        // Hiding is done by deactivating this GameObject.
        gameObject.SetActive(false);
    }
}
