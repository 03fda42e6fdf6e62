/*
 * Abstract image loader adding nothing to its SelectableAssetLoader base.
 */
using Newtonsoft.Json;
using UnityEngine;
using AsyncOperationLoader;

public abstract class UIImageAssetLoader : SelectableAssetLoader<UIImageAssetLoader> {
    

    protected UIImageAssetLoader():base() {
        
    }

}
