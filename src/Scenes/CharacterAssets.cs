using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;

namespace Scenes
{
    /// <summary>
    /// The assets that AssetModels loads from Resources: the blank rider model (a male and a female body with
    /// their animators and helmets, on a bicycle), the gate and info prefabs, the ride animators, and each
    /// character's avatar asset (its body, bicycle and helmet materials and its logos).
    /// </summary>
    public static class CharacterAssets
    {
        public static void Register()
        {
            Engine.RegisterPrefab("Character/Prefabs/Blank player", BlankPlayer);
            Engine.RegisterPrefab("Common/Prefabs/GateObj", () => new GameObject("GateObj"));
            Engine.RegisterPrefab("Common/Prefabs/Info", () =>
            {
                var info = new GameObject("Info");
                Engine.Fill(info.AddComponent<InfomationComponent>());
                return info;
            });
            Engine.RegisterAsset("Character/Animators/", path => new RuntimeAnimatorController { name = Path.GetFileName(path) });
            Engine.RegisterAsset("Character/Avatar/", Avatar);
        }

        static GameObject BlankPlayer()
        {
            var root = new GameObject("Blank player");
            var player = root.AddComponent<CustomPlayer>();
            foreach (var gender in new[] { "male", "female" })
            {
                var model = Build.Object(gender + "Model", root.transform);
                model.AddComponent<Animator>();
                Refs.Set(player, gender + "Model", model);
                Refs.Set(player, gender + "Body", Build.Object<SkinnedMeshRenderer>(gender + "Body", model.transform));
                Refs.Set(player, gender + "Helmet", Build.Object<SkinnedMeshRenderer>(gender + "Helmet", model.transform));
            }
            Refs.Set(player, "bike", Build.Object<MeshRenderer>("bike", root.transform));
            return root;
        }

        static Object Avatar(string path)
        {
            var name = Path.GetFileName(path);
            var avatar = ScriptableObject.CreateInstance<CharacterAvatarAsset>();
            avatar.name = name;
            foreach (var (field, value) in new (string, object)[]
            {
                ("_name", name),
                ("_logo", Resources.Load<Sprite>("Character/Logo/" + name)),
                ("_logoBlack", Resources.Load<Sprite>("Character/Logo/" + name + "_black")),
                ("_bikeMaterial", Resources.Load<Material>("Character/Material/" + name + "_bike")),
                ("_bodyMaterial", Resources.Load<Material>("Character/Material/" + name + "_body")),
                ("_helmetMaterial", Resources.Load<Material>("Character/Material/" + name + "_helmet")),
            })
            {
                typeof(CharacterAvatarAsset).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(avatar, value);
            }
            return avatar;
        }
    }
}
