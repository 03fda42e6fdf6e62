using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rider model: a male and a female body (one shown at a time), each with a helmet, on a
/// shared bicycle. It keeps the body, bicycle and helmet materials it was given and puts copies of
/// them on the renderers, so the bicycle colour and the alpha change this model only.
/// </summary>
public class CustomPlayer : MonoBehaviour
{
    public enum RendererMode
    {
        Normal,
        Transparent,
    }

    [SerializeField] private GameObject maleModel;
    [SerializeField] private GameObject femaleModel;
    [SerializeField] private Renderer maleBody;
    [SerializeField] private Renderer maleHelmet;
    [SerializeField] private Renderer femaleBody;
    [SerializeField] private Renderer femaleHelmet;
    [SerializeField] private Renderer bike;

    private Material bodyMaterial;
    private Material bikeMaterial;
    private Material helmetMaterial;
    private Color? bikeColor;
    private bool isFemale;
    private RendererMode mode = RendererMode.Normal;

    public float Alpha { get; private set; } = 1f;

    /// <summary>
    /// Puts the given materials on the model; a null material keeps the one it has. With
    /// useGender the model takes the gender given, otherwise the signed-in user's (gender 1 is
    /// male). resetAlpha makes the model opaque again.
    /// </summary>
    public void SetupPlayer(Material body = null, Material bicycle = null, bool useGender = false, bool female = false, bool resetAlpha = false)
    {
        if (body != null)
        {
            bodyMaterial = body;
        }
        if (bicycle != null)
        {
            bikeMaterial = bicycle;
        }
        var user = RuntimeData.user;
        ChangeGender(useGender ? female : user != null && user.info != null && user.info.gender != 1);
        if (resetAlpha)
        {
            SetAlpha(RendererMode.Normal, 1f);
        }
    }

    public void SetupPlayerWithHelmet(Material helmet)
    {
        if (helmet != null)
        {
            helmetMaterial = helmet;
        }
        Apply();
    }

    public void ChangeGender(bool female)
    {
        isFemale = female;
        if (maleModel)
        {
            maleModel.SetActive(!female);
        }
        if (femaleModel)
        {
            femaleModel.SetActive(female);
        }
        Apply();
    }

    public bool isModelMale()
    {
        return !isFemale;
    }

    public void ChangeBikeColor(Color color)
    {
        bikeColor = color;
        Apply();
    }

    /// <summary>Gives the shown model the in-game animator of its gender.</summary>
    public void LoadAnimator()
    {
        var model = isFemale ? femaleModel : maleModel;
        var animator = model ? model.GetComponentInChildren<Animator>() : GetComponentInChildren<Animator>();
        if (animator)
        {
            animator.runtimeAnimatorController = isFemale
                ? AssetModels.Instance.AnimatorPlayerInGame
                : AssetModels.Instance.NewMaleAnimatorPlayerInGame;
        }
    }

    /// <summary>Sets how the model is drawn and its alpha (0 invisible, 1 opaque).</summary>
    public void SetAlpha(RendererMode rendererMode, float alpha)
    {
        mode = rendererMode;
        Alpha = Mathf.Clamp01(alpha);
        foreach (var renderer in Renderers())
        {
            ApplyAlpha(renderer.material);
        }
    }

    private void Apply()
    {
        Put(isFemale ? femaleBody : maleBody, bodyMaterial, null);
        Put(isFemale ? femaleHelmet : maleHelmet, helmetMaterial, null);
        Put(bike, bikeMaterial, bikeColor);
    }

    private void Put(Renderer renderer, Material source, Color? color)
    {
        if (!renderer || source == null)
        {
            return;
        }
        var material = new Material(source);
        if (color.HasValue)
        {
            material.color = color.Value;
        }
        ApplyAlpha(material);
        renderer.material = material;
    }

    private void ApplyAlpha(Material material)
    {
        if (material == null)
        {
            return;
        }
        var color = material.color;
        color.a = Alpha;
        material.color = color;
        material.renderQueue = mode == RendererMode.Transparent ? 3000 : 2000;
    }

    private IEnumerable<Renderer> Renderers()
    {
        foreach (var renderer in new[] { maleBody, maleHelmet, femaleBody, femaleHelmet, bike })
        {
            if (renderer)
            {
                yield return renderer;
            }
        }
    }
}
