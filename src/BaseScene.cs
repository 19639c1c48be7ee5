/*
 * Scene root that caps the frame rate at 30 in Init; async init and Format only pass through to
 * SceneRoot.
 */
using UnityEngine;
using System;

public class BaseScene : SceneRoot
{
    public override void InitAsync(Action onComplete)
    {
        base.InitAsync(onComplete);
    }

    public override void Init()
    {
        Application.targetFrameRate = 30;
        base.Init();
    }

    public override void Format()
    {
        
        base.Format();
    }
}
