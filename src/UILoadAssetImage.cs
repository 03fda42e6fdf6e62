/*
 * Shows a sprite in a UI Image and keeps the Image disabled while it has nothing to show. The
 * sprite is either passed in directly or loaded by path through a SelectableAssetImageLoader. Each
 * load or direct set first unloads the previous loader. The loader's completion callback feeds its
 * asset into the Image, and OnDestroy releases whichever loader is current.
 */
using System;
using RBLib.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

public class UILoadAssetImage : MonoBehaviour
{
    [SerializeField]
    private bool awakeOnLoad;

    [SerializeField]
    private string loadPath;

    [SerializeField]
    private bool setNativeSize;

    [SerializeField]
    public Image image;

    private AssetImageLoaderBase loadInstance;

    private void Awake()
    {
        // Hides an Image that has no sprite, so it doesn't draw as a plain rectangle before a
        // sprite arrives.
        if (image != null && image.sprite == null)
        {
            image.enabled = false;
        }
        if (awakeOnLoad)
        {
            Load();
        }
    }

    public void Set(string loadPath)
    {
        this.loadPath = loadPath;
        Load();
    }
    public void Set(Sprite sprite)
    {
        if (loadInstance != null)
        {
            loadInstance.Unload();
            loadInstance = null;
        }
        image.sprite = sprite;
        image.enabled = sprite != null;
    }

    private void Load()
    {
        if (image != null)
        {
            image.enabled = false;
        }
        if (loadInstance != null)
        {
            loadInstance.Unload();
            loadInstance = null;
        }
        loadInstance = new SelectableAssetImageLoader { onComplete = OnComplete };
        // With no Image, the loader is still created but never asked to load.
        if (image != null)
        {
            loadInstance.Load<Sprite>(loadPath);
        }
       

    }

    private void OnComplete()
    {
        OnSetAsset(loadInstance.asset);
    }

    private void OnSetAsset(UnityEngine.Object originAsset)
    {
        // A null or non-sprite asset leaves the Image disabled.
        if (originAsset == null)
        {
            return;
        }
        if (originAsset is Sprite && image != null)
        {
            image.enabled = true;
            image.sprite = originAsset as Sprite;
            if (setNativeSize)
            {
                image.SetNativeSize();
            }
        }
    }

    private void OnDestroy()
    {
        if (loadInstance != null)
        {
            loadInstance.Unload();
            loadInstance = null;
        }
    }
}
