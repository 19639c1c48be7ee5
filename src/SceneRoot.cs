/*
 * Scene root that resolves its relative and linked scene lists from type-name strings set in the
 * inspector. It keeps itself pushed back in z between Init and StartScene.
 */
using System;
using UnityEngine;
using Beltelio.Scene;
using System.Collections.Generic;

public class SceneRoot : SceneRootBase {
    public string[] relativeScenes = new string[]{};
    public string[] linkedScenes = new string[]{};
    
    private Vector3 originalPosition;
    
    public override List<Type> GetRelativeScenes()
    {
        // BaseScene always comes first, so every scene also pulls in BaseScene.
        var scenes = new List<Type>()
        {
            typeof(BaseScene)
        };
        
        foreach (string scene in relativeScenes)
        {
            // Type.GetType with a name that is not assembly-qualified finds only types in the
            // calling assembly or mscorlib; unresolved names are logged and skipped.
            Type type = System.Type.GetType(scene);
            if (type != null)
            {
                scenes.Add(type);
            }
            else
            {
                Debug.LogError(scene + " not found");
            }
        }
        
        return scenes;
    }
    
    public override List<Type> GetLinkedScenes()
    {
        var scenes = new List<Type>();

        foreach (string scene in linkedScenes)
        {
            Type type = System.Type.GetType(scene);
            if (type != null)
            {
                scenes.Add(type);
            }
            else
            {
                Debug.LogError(scene + " not found");
            }
        }
        
        return scenes;
    }
    
    public override void Init()
    {
        base.Init();
        
        originalPosition = transform.localPosition;
        // Saves the local position and moves the root to z=-100 until StartScene puts it back.
        // Init must come first, or StartScene restores a zero vector.
        transform.localPosition = new Vector3(originalPosition.x, originalPosition.y, -100f);
    }
    
    public override void StartScene()
    {
        base.StartScene();
        
        transform.localPosition = originalPosition;
    }
}
