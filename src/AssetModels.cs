/*
 * Loads and holds the shared game assets: fixed prefabs, materials and animator controllers taken
 * from resource paths, plus one avatar asset per character and one icon sprite per user icon
 * listed in the master data passed in. LoadAsset creates a loader for each fixed path and wraps
 * each one in a synchronizing object. These are added, with two collection loaders, as children of
 * one outer synchronizing object whose action copies the loaded assets into fields and sets
 * IsLoaded. Each collection loader counts its own loads down and calls Complete when the last one
 * finishes or fails. Callers read the results through the lazily created singleton.
 */
using System;
using System.Collections.Generic;
using WELVOVEX;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;
using AsyncOperationLoader;

public class AssetModels
{
    #region INSTANCE
    private static AssetModels instance;
    public static AssetModels Instance
    {
        // Creates the instance on first access and returns that same instance on later reads.
        get { return instance ?? (instance = new AssetModels()); }
    }
    #endregion

    #region PRIVATE PROPERTY
    /// <summary>
    /// These stay null until the outer load action copies the loader results in, so read them only
    /// once IsLoaded is true.
    /// </summary>
    private Material _hairMaterial;
    private Material _skinMaterial;
    private Material _feHairMaterial;
    private Material _feSkinMaterial;
    private InfomationComponent _infoPrefab;
    private GameObject _gatePrefab;
    private GameObject _blankPlayerModel;
    private RuntimeAnimatorController _animatorPlayerInGame;
    private RuntimeAnimatorController _newAnimatorPlayerInGame;

    private const string BLANK_PLAYER_MODEL_PATH = "Character/Prefabs/Blank player";
    private const string GATE_PREFAB_PATH = "Common/Prefabs/GateObj";
    private const string INFO_PREFAB_PATH = "Common/Prefabs/Info";
    private const string HAIR_MATERIAL_PATH = "Character/Material/hair";
    private const string SKIN_MATERIAL_PATH = "Character/Material/skin";
    private const string FE_HAIR_MATERIAL_PATH = "Character/Material/hair_female";
    private const string FE_SKIN_MATERIAL_PATH = "Character/Material/skin_female";
    private const string ANIMATOR_PLAYER_IN_GAME_PATH = "Character/Animators/Bicycleanimations1";
    private const string NEW_MALE_ANIMATOR_PLAYER_IN_GAME_PATH = "Character/Animators/Bicycleanimationsnew";

    private HomeAssetLoader<GameObject> _blankPlayerAssetLoader;
    private HomeAssetLoader<GameObject> _gatePrefabAssetLoader;
    private HomeAssetLoader<InfomationComponent> _infoPrefabAssetLoader;
    private HomeAssetLoader<Material> _hairMaterialAssetLoader;
    private HomeAssetLoader<Material> _skinMaterialAssetLoader;
    private HomeAssetLoader<Material> _feHairMaterialAssetLoader;
    private HomeAssetLoader<Material> _feSkinMaterialAssetLoader;
    private HomeAssetLoader<RuntimeAnimatorController> _animatorPlayerInGameAssetLoader;
    private HomeAssetLoader<RuntimeAnimatorController> _newAnimatorPlayerInGameAssetLoader;
    /// <summary>
    /// Keyed by master character id and filled by onAddLoader, which keeps the first loader for
    /// each id and skips rows with an empty path.
    /// </summary>
    private readonly Dictionary<int, HomeAssetLoader<CharacterAvatarAsset>> _characterAvatarAssetLoaderCollection = new Dictionary<int, HomeAssetLoader<CharacterAvatarAsset>>();
    private readonly Dictionary<int, HomeAssetLoader<Sprite>> _userIconAssetLoaderCollection = new Dictionary<int, HomeAssetLoader<Sprite>>();
    /// <summary>
    /// Cache for UserIconList, built on its first read.
    /// </summary>
    private List<Sprite> _userIconList;

    private bool _isLoaded;


    /// <summary>
    /// Stored because the collection loaders run later as synchronizing-object actions and need the
    /// master data given to LoadAsset.
    /// </summary>
    private IEnumerable<MasterCharacter> _masterCharacters;
    private IEnumerable<MasterUserIcon> _masterUserIcon;
    #endregion

    #region PUBLIC PROPERTY
    public Material HairMaterial { get { return _hairMaterial; } }
    public Material SkinMaterial { get { return _skinMaterial; } }
    public Material FehairMaterial { get { return _feHairMaterial; } }
    public Material FeskinMaterial { get { return _feSkinMaterial; } }
    public RuntimeAnimatorController AnimatorPlayerInGame { get { return _animatorPlayerInGame; } }
    public RuntimeAnimatorController NewMaleAnimatorPlayerInGame { get { return _newAnimatorPlayerInGame; } }
    public InfomationComponent InfoPrefab { get { return _infoPrefab; } }
    public GameObject GatePrefab { get { return _gatePrefab; } }
    public GameObject BlankPlayerModel { get { return _blankPlayerModel; } }
    /// <summary>
    /// Built once from the icon loaders' assets in dictionary enumeration order and then cached.
    /// Reading it before the icon loads finish caches the values as they are at that moment, and
    /// later loads don't refresh it.
    /// </summary>
    public List<Sprite> UserIconList { get { return _userIconList ?? (_userIconList = _userIconAssetLoaderCollection.Values.Select(x => x.asset).ToList()); } }

    public bool IsLoaded { get { return _isLoaded; } }
    /// <summary>
    /// Counts distinct character ids that had a non-empty avatar path, not master rows; rows with
    /// ids 1, 1 and 2 give 2.
    /// </summary>
    public int TotalCharacter { get { return _characterAvatarAssetLoaderCollection.Count; } }
    #endregion

    #region PUBLIC METHOD
    public int RandomCharacterId()
    {
        // The dictionary is copied to a list so it can be indexed; Range with integer bounds
        // excludes the upper one, so with 4 characters the index runs from 0 to 3.
        var characters = _characterAvatarAssetLoaderCollection.ToList();
        var random = UnityEngine.Random.Range(0, characters.Count);

        return characters[random].Key;
    }

    /// <summary>
    /// Returns null for any id without a loader, including ids whose avatar path was empty.
    /// </summary>
    public CharacterAvatarAsset GetCharacterAvatarAsset(int id)
    {
        if (_characterAvatarAssetLoaderCollection.TryGetValue(id, out HomeAssetLoader<CharacterAvatarAsset> avatarAssetLoader))
        {
            return avatarAssetLoader.asset;
        }

        return null;
    }

    public Sprite GetUserIcon(int id)
    {
        if (_userIconAssetLoaderCollection.TryGetValue(id, out HomeAssetLoader<Sprite> spriteLoader))
        {
            return spriteLoader.asset;
        }

        return null;
    }

    /// <summary>
    /// Logs a failed load. The loader still counts toward completion, its asset left null.
    /// </summary>
    private void onFailed(Exception exception)
    {
        Debug.LogError(exception);
    }
    #endregion

    #region NATIVE METHOD
    /// <summary>
    /// Returns at once after a completed load; otherwise the master data is stored for the
    /// collection loaders and one loader is created per fixed path.
    /// </summary>
    public void LoadAsset(IEnumerable<MasterCharacter> masterCharacters, IEnumerable<MasterUserIcon> masterUserIcon)
    {
        if (_isLoaded)
        {
            return;
        }

        _masterCharacters = masterCharacters;
        _masterUserIcon = masterUserIcon;

        _blankPlayerAssetLoader = HomeAssetLoader<GameObject>.Instantiate(BLANK_PLAYER_MODEL_PATH);
        _gatePrefabAssetLoader = HomeAssetLoader<GameObject>.Instantiate(GATE_PREFAB_PATH);
        _infoPrefabAssetLoader = HomeAssetLoader<InfomationComponent>.Instantiate(INFO_PREFAB_PATH);
        _hairMaterialAssetLoader = HomeAssetLoader<Material>.Instantiate(HAIR_MATERIAL_PATH);
        _skinMaterialAssetLoader = HomeAssetLoader<Material>.Instantiate(SKIN_MATERIAL_PATH);
        _feHairMaterialAssetLoader = HomeAssetLoader<Material>.Instantiate(FE_HAIR_MATERIAL_PATH);
        _feSkinMaterialAssetLoader = HomeAssetLoader<Material>.Instantiate(FE_SKIN_MATERIAL_PATH);
        _animatorPlayerInGameAssetLoader = HomeAssetLoader<RuntimeAnimatorController>.Instantiate(ANIMATOR_PLAYER_IN_GAME_PATH);
        _newAnimatorPlayerInGameAssetLoader = HomeAssetLoader<RuntimeAnimatorController>.Instantiate(NEW_MALE_ANIMATOR_PLAYER_IN_GAME_PATH);

        // Each of these runs the given method with its own SynchronizingObject, and the method
        // signals that its collection is done by calling Complete on it.
        var load_character_avatar = new SynchronizingObject(LoadCharacterAvatarAssetCollection);
        var load_user_icon = new SynchronizingObject(LoadUserIconCollection);
        // The outer action copies each loader's asset into its field, sets IsLoaded and completes;
        // it reads the loaders' assets, so its results depend on the child objects added below
        // having finished.
        var synchronizingObject = new SynchronizingObject(loadObject =>
        {
            _blankPlayerModel = _blankPlayerAssetLoader.asset;
            _gatePrefab = _gatePrefabAssetLoader.asset;
            _infoPrefab = _infoPrefabAssetLoader.asset;
            _hairMaterial = _hairMaterialAssetLoader.asset;
            _skinMaterial = _skinMaterialAssetLoader.asset;
            _feHairMaterial = _feHairMaterialAssetLoader.asset;
            _feSkinMaterial = _feSkinMaterialAssetLoader.asset;
            _animatorPlayerInGame = _animatorPlayerInGameAssetLoader.asset;
            _newAnimatorPlayerInGame = _newAnimatorPlayerInGameAssetLoader.asset;

            // Reading UserIconList here also builds and caches the icon list from the icon
            // loaders.
            Debug.LogError("LoadAsset: " + this.UserIconList.Count);
            _isLoaded = true;
            loadObject.Complete();
        });

        // The two collection loaders and the nine fixed-asset loaders are all added as children
        // before the outer object is started.
        synchronizingObject.Add(load_character_avatar);
        synchronizingObject.Add(load_user_icon);
        synchronizingObject.Add(_blankPlayerAssetLoader.ToSynchronizingObject());
        synchronizingObject.Add(_gatePrefabAssetLoader.ToSynchronizingObject());
        synchronizingObject.Add(_infoPrefabAssetLoader.ToSynchronizingObject());
        synchronizingObject.Add(_hairMaterialAssetLoader.ToSynchronizingObject());
        synchronizingObject.Add(_skinMaterialAssetLoader.ToSynchronizingObject());
        synchronizingObject.Add(_feHairMaterialAssetLoader.ToSynchronizingObject());
        synchronizingObject.Add(_feSkinMaterialAssetLoader.ToSynchronizingObject());
        synchronizingObject.Add(_animatorPlayerInGameAssetLoader.ToSynchronizingObject());
        synchronizingObject.Add(_newAnimatorPlayerInGameAssetLoader.ToSynchronizingObject());
        synchronizingObject.Start();
    }

    private void LoadCharacterAvatarAssetCollection(AsyncOperationLoader.SynchronizingObject synchronizingObject)
    {
        // Clearing first drops loaders from any earlier run, so the countdown below covers only
        // this run's entries.
        _characterAvatarAssetLoaderCollection.Clear();

        foreach (var character in _masterCharacters)
        {
            // onAddLoader skips empty paths and repeated ids, so the dictionary can end up smaller
            // than the master list.
            onAddLoader(character.MasterCharacterId, character.AvatarPath);
        }

        // This counter is shared by all the callbacks below. With 3 loaders it goes 3, 2, 1, 0,
        // and only the third load, loaded or failed, calls Complete.
        var count = _characterAvatarAssetLoaderCollection.Count;

        foreach (var loader in _characterAvatarAssetLoaderCollection.Values)
        {
            Action<IAssetLoader<CharacterAvatarAsset>> onLoaded = _ => {
                count--;

                if (count == 0)
                {
                    synchronizingObject.Complete();
                }
            };
            // A failed load logs the error and then runs the same countdown, so a failure doesn't
            // hold back completion.
            loader.Load(onLoaded, e => { onFailed(e); onLoaded(loader); });
        }
    }

    private void LoadUserIconCollection(AsyncOperationLoader.SynchronizingObject synchronizingObject)
    {
        _userIconAssetLoaderCollection.Clear();

        foreach (var character in _masterUserIcon)
        {
            onAddUserIconLoader(character.MasterUserIconId, character.IconPath);
        }

        // The shared countdown completes on the last icon load, loaded or failed.
        var count = _userIconAssetLoaderCollection.Count;

        // With no icons there is nothing to count down, so completion is signalled here directly;
        // otherwise no callback would ever call Complete.
        if (count == 0)
        {
            synchronizingObject.Complete();
            return;
        }

        foreach (var loader in _userIconAssetLoaderCollection.Values)
        {
            Action<IAssetLoader<Sprite>> onLoaded = _ => {
                count--;

                if (count == 0)
                {
                    synchronizingObject.Complete();
                }
            };
            loader.Load(onLoaded, e => { onFailed(e); onLoaded(loader); });
        }
    }

    private void onAddLoader(int id, string assetPath)
    {
        // A null or empty path adds no loader, so that id stays out of the lookup and later reads
        // for it return null.
        if (string.IsNullOrEmpty(assetPath))
        {
            return;
        }

        // A repeated id keeps the first loader and path, and later rows with the same id are
        // ignored.
        if (_characterAvatarAssetLoaderCollection.TryGetValue(id, out HomeAssetLoader<CharacterAvatarAsset> avatarAssetLoader))
        {
            return;
        }

        _characterAvatarAssetLoaderCollection.Add(id, HomeAssetLoader<CharacterAvatarAsset>.Instantiate(assetPath));
    }

    /// <summary>
    /// Same rules as onAddLoader, applied to the icon dictionary.
    /// </summary>
    private void onAddUserIconLoader(int id, string assetPath)
    {
        if (string.IsNullOrEmpty(assetPath))
        {
            return;
        }

        if (_userIconAssetLoaderCollection.TryGetValue(id, out HomeAssetLoader<Sprite> avatarAssetLoader))
        {
            return;
        }

        _userIconAssetLoaderCollection.Add(id, HomeAssetLoader<Sprite>.Instantiate(assetPath));
    }
    #endregion
}
