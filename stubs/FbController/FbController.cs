// Stand-in for the project's Facebook plugin (FbController: Facebook sign-in and sharing). There is no
// Facebook here: the player is not signed in (Connected false), and each share is recorded in Shares and
// logged instead of opening the share dialog.
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class FbController
{
    public ReactiveProperty<bool> Connected = new ReactiveProperty<bool>(false);

    /// <summary>Achievement shares in order.</summary>
    public readonly List<(string title, string name, string description, Uri image)> Shares = new List<(string, string, string, Uri)>();

    public void AchivShareFB(string title, string name, string description, Uri image)
    {
        Shares.Add((title, name, description, image));
        Debug.Log("Facebook: share \"" + title + "\" " + name + ": " + description + " " + image);
    }
}
