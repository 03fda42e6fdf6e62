/*
 * Defines an editor-created data asset for one character: its name, model prefab, two logo
 * sprites, and bike, body and helmet materials, exposed as read-only properties over serialized
 * private fields.
 */
using UnityEngine;

public abstract class HomeAsset : ScriptableObject
{
}

/// <summary>
/// CreateAssetMenu lets instances be made from the editor's asset menu; AssetModels loads them by
/// path as avatar assets.
/// </summary>
[CreateAssetMenu(fileName = "CharacterAvatarAsset", menuName = "Assets/HomeAsset/CharacterAvatarAsset")]
public class CharacterAvatarAsset : HomeAsset
{
    [SerializeField]
    private string _name;
    [SerializeField]
    private GameObject _prefabsModel;
    [SerializeField]
    private Sprite _logo;
    [SerializeField]
    private Sprite _logoBlack;
    [SerializeField]
    private Material _bikeMaterial;
    [SerializeField]
    private Material _bodyMaterial;
    [SerializeField]
    private Material _helmetMaterial;

    public string Name { get { return _name; } }
    public GameObject PrefabsModel { get { return _prefabsModel; } }
    public Sprite Logo { get { return _logo; } }
    public Sprite LogoBlack { get { return _logoBlack; } }
    public Material BikeMaterial { get { return _bikeMaterial; } }
    public Material BodyMaterial { get {return _bodyMaterial; } }
    public Material HelmetMaterial { get { return _helmetMaterial; } }
}
