using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    public static partial class DeviceScreen
    {
        static partial void JoinParts(GameObject screen)
        {
            if (Object.FindObjectOfType<BLEManager>() == null)
            {
                Build.Object<BLEManager>("BLEManager");
            }

            var connect = screen.AddComponent<ConnectDeviceScreen>();
            var list = Build.Object<UIScrollBase>("deviceScroll", screen.transform);
            var row = Build.Object<DeviceItem>("DeviceItem", list.transform, false);
            Set(list, "itemPrefab", row);
            Set(connect, "deviceScroll", list);

            var demo = Build.Object<Button>("btnDemo", screen.transform);
            demo.image = demo.gameObject.AddComponent<Image>();
            Build.Object<Text>("Text", demo.transform).text = "デモ";
            demo.onClick.AddListener(connect.OnClickDemo);
        }

        private static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
        }
    }
}
