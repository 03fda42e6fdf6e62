/*
 * Turns its own GameObject on or off in Awake, so only the map matching AppConfig.USE_MAP_BOX
 * stays active: the Mapbox object when true, the OnlineMap object otherwise.
 */
using UnityEngine;

    public class AutoActiveMapByConfig : MonoBehaviour
    {
        private enum MapType
        {
            OnlineMap,
            Mapbox
        }
        [SerializeField] private MapType _mapType;
        
        private void Awake()
        {
            switch (_mapType)
            {
                case MapType.OnlineMap:
                    gameObject.SetActive(!AppConfig.USE_MAP_BOX);
                    break;
                case MapType.Mapbox:
                    gameObject.SetActive(AppConfig.USE_MAP_BOX);
                    break;
            }
        }
    }
