using AddressableUtils.Preset;
using MasterConverter;
using UniRx.Async;

/// <summary>
/// Loads a master table from the addressable content: the file "Master/{container type name}.bytes".
/// </summary>
public class MasterAddressableAssetLoader<T> : MasterAssetLoader<T> where T : class, IMasterContainer<T>, new()
{
    public static string Address => "Master/" + typeof(T).Name + ".bytes";

    protected override UniTask<byte[]> LoadBytesAsync()
    {
        return AddressableManager.LoadBytesAsync(Address);
    }
}
