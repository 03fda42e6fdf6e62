using System;
using System.IO;
using System.Linq;
using Networking;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Networking;
using WELVOVEX;
using Zenject;

/// <summary>
/// The images that come from the server or from the user: the title background of the current top
/// display, the user's avatar icon, and the avatar preview that an icon choice or a picked photo
/// shows until it is applied.
/// </summary>
public class RemoteResourceResolver : IDisposable
{
    [Inject] readonly ConfigDataManager m_configDataManager;

    readonly ReactiveProperty<Sprite> m_titleBackgroundProperty = new ReactiveProperty<Sprite>();
    readonly ReactiveProperty<Sprite> m_avatarIconProperty = new ReactiveProperty<Sprite>();
    readonly ReactiveProperty<Sprite> m_avatarPreviewIconProperty = new ReactiveProperty<Sprite>();

    public IReadOnlyReactiveProperty<Sprite> TitleBackgroundProperty => m_titleBackgroundProperty;
    public IReadOnlyReactiveProperty<Sprite> AvatarIconProperty => m_avatarIconProperty;
    public IReadOnlyReactiveProperty<Sprite> AvatarPreviewIconProperty => m_avatarPreviewIconProperty;

    public Sprite TitleSprite => m_titleBackgroundProperty.Value;

    /// <summary>
    /// True once Load has ended, whether or not a background came.
    /// </summary>
    public bool IsTitleBGLoaded { get; private set; }

    /// <summary>
    /// Loads the title image of the top display whose period includes now (else the first one).
    /// </summary>
    public async UniTask Load()
    {
        try
        {
            var images = await Api.Images.GetTopDisplay();
            var current = images?.FirstOrDefault(IsCurrent) ?? images?.FirstOrDefault();
            if (current != null && !string.IsNullOrEmpty(current.titleUrl))
            {
                var sprite = await LoadSprite(current.titleUrl);
                if (sprite != null)
                {
                    m_titleBackgroundProperty.Value = sprite;
                }
            }
        }
        finally
        {
            IsTitleBGLoaded = true;
        }
    }

    /// <summary>
    /// Loads the icon saved under "AvaIconPath" (a URL or a file); without one, the built-in user
    /// icon of "ICON_INDEX". The preview starts as the same icon.
    /// </summary>
    public async UniTask LoadAvatarIcon()
    {
        var path = PlayerPrefs.GetString("AvaIconPath", "");
        var icon = string.IsNullOrEmpty(path) ? DefaultIcon() : await LoadSprite(path);
        m_avatarIconProperty.Value = icon;
        m_avatarPreviewIconProperty.Value = icon;
    }

    /// <summary>
    /// A file is read at once; a URL is downloaded and shown when it arrives.
    /// </summary>
    public void LoadAvatarPreviewImage(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        if (File.Exists(path))
        {
            m_avatarPreviewIconProperty.Value = SpriteFromBytes(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path));
            return;
        }

        LoadSprite(path).ContinueWith(sprite =>
        {
            if (sprite != null)
            {
                m_avatarPreviewIconProperty.Value = sprite;
            }
        }).Forget();
    }

    public void LoadAvatarPreviewImage(Sprite sprite)
    {
        m_avatarPreviewIconProperty.Value = sprite;
    }

    /// <summary>
    /// The preview becomes the avatar icon.
    /// </summary>
    public void ApplyPreviewImage()
    {
        m_avatarIconProperty.Value = m_avatarPreviewIconProperty.Value;
    }

    /// <summary>
    /// Drops every subscriber; the values stay.
    /// </summary>
    public void Dispose()
    {
        m_titleBackgroundProperty.Dispose();
        m_avatarIconProperty.Dispose();
        m_avatarPreviewIconProperty.Dispose();
    }

    Sprite DefaultIcon()
    {
        if (m_configDataManager == null || !m_configDataManager.isLoaded)
        {
            return null;
        }

        var icon = m_configDataManager.GetMasterUserIcon(PlayerPrefs.GetInt("ICON_INDEX", 1));
        return icon.IsValid && !string.IsNullOrEmpty(icon.IconPath) ? Resources.Load<Sprite>(icon.IconPath) : null;
    }

    static bool IsCurrent(TopImageInfo info)
    {
        var now = DateTime.Now;
        return DateTime.TryParse(info.startTime, out var start) && DateTime.TryParse(info.endTime, out var end)
            && start <= now && now <= end;
    }

    static async UniTask<Sprite> LoadSprite(string pathOrUrl)
    {
        if (File.Exists(pathOrUrl))
        {
            return SpriteFromBytes(File.ReadAllBytes(pathOrUrl), Path.GetFileNameWithoutExtension(pathOrUrl));
        }

        try
        {
            using (var request = UnityWebRequest.Get(pathOrUrl))
            {
                await request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogWarning($"Can't load image {pathOrUrl}: {request.error}");
                    return null;
                }

                return SpriteFromBytes(request.downloadHandler.data, Path.GetFileNameWithoutExtension(pathOrUrl));
            }
        }
        catch (Exception e)
        {
            // A saved path that is neither a file nor a URL.
            Debug.LogWarning($"Can't load image {pathOrUrl}: {e.Message}");
            return null;
        }
    }

    static Sprite SpriteFromBytes(byte[] bytes, string name)
    {
        var texture = new Texture2D(2, 2);
        texture.LoadImage(bytes);
        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}
