/*
 * Handles the two buttons of the rate-the-app window.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

public class RateScreen : WindowBase {
    [Inject("rate_now")]
    public Subject<Unit> RateNow;

    [Inject("rate_later")]
    public Subject<Unit> RateLater;

    [NonSerialized, Inject]
    public GlobalStat GlobalStat;

    [PostInject]
    protected override void PostInject() {
        base.PostInject();

        RateNow.Subscribe(_ =>
        {
            // Both choices reset the launch counter. Only Rate Now clears needShowRateApp and
            // opens the store page.
            GlobalStat.launches = 0;
            Application.OpenURL("market://details?id=com.minevex.trump");
            GlobalStat.needShowRateApp = false;
            this.Close();
        });

        RateLater.Subscribe(_ =>
        {
            GlobalStat.launches = 0;
            Close();
        });
    }
}
