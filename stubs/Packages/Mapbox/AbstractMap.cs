// Stand-in for Mapbox's Mapbox.Unity.Map.AbstractMap: keeps the centre and zoom, places geographic points in the
// world (Web Mercator, one tile unityTileSize units wide, the centre at the map's position) and raises OnUpdated.
// It draws no tiles.
using System;
using System.Globalization;
using Mapbox.Utils;
using UnityEngine;

namespace Mapbox.Unity.Map
{
    /// <summary>
    /// Keeps the centre and zoom in fields that are mirrored into Options as invariant-culture
    /// "lat,lon" text. It maps points to and from the world through Web Mercator metres, scaled by
    /// unityTileSize over the tile width at the current zoom.
    /// </summary>
    [Serializable]
    public class MapLocationOptions
    {
        /// <summary>"lat,lon", read by UpdateMap and Initialize.</summary>
        public string latitudeLongitude = "0,0";
        public float zoom = 4f;
    }

    [Serializable]
    public class MapScalingOptions
    {
        public float unityTileSize = 100f;
    }

    [Serializable]
    public class MapOptions
    {
        public MapLocationOptions locationOptions = new MapLocationOptions();
        public MapScalingOptions scalingOptions = new MapScalingOptions();
    }

    public class AbstractMap : MonoBehaviour
    {
        const double EarthCircumference = 40075016.685578488;

        [SerializeField] private MapOptions _options = new MapOptions();
        [SerializeField] private bool _initializeOnStart = true;

        private Vector2d centerLatitudeLongitude;
        private float zoom;
        private bool initialized;

        public event Action OnUpdated = delegate { };

        public MapOptions Options { get => _options; set => _options = value; }
        public float Zoom => zoom;
        public Vector2d CenterLatitudeLongitude => centerLatitudeLongitude;

        private void Start()
        {
            if (_initializeOnStart && !initialized)
            {
                Initialize(ParseLocation(_options.locationOptions.latitudeLongitude), (int)_options.locationOptions.zoom);
            }
        }

        /// <summary>
        /// Private here, though Mapbox's AbstractMap makes Initialize(Vector2d, int) public.
        /// </summary>
        private void Initialize(Vector2d latLon, int zoom)
        {
            centerLatitudeLongitude = latLon;
            this.zoom = zoom;
            _options.locationOptions.zoom = zoom;
            _options.locationOptions.latitudeLongitude = Format(latLon);
            initialized = true;
        }

        public void SetZoom(float zoom)
        {
            this.zoom = Mathf.Clamp(zoom, 0f, 22f);
            _options.locationOptions.zoom = this.zoom;
        }

        public void SetCenterLatitudeLongitude(Vector2d latLon)
        {
            centerLatitudeLongitude = latLon;
            _options.locationOptions.latitudeLongitude = Format(latLon);
        }

        /// <summary>Takes the centre from Options.locationOptions.latitudeLongitude and the zoom set last, then raises OnUpdated.</summary>
        public void UpdateMap()
        {
            centerLatitudeLongitude = ParseLocation(_options.locationOptions.latitudeLongitude);
            if (!initialized)
            {
                Initialize(centerLatitudeLongitude, (int)zoom);
            }
            OnUpdated();
        }

        /// <summary>
        /// queryHeight is ignored and y stays at the map's own height, whereas Mapbox with
        /// queryHeight true places the point on the terrain.
        /// </summary>
        public Vector3 GeoToWorldPosition(Vector2d latitudeLongitude, bool queryHeight = true)
        {
            var scale = _options.scalingOptions.unityTileSize / TileSizeInMeters();
            var point = LatLonToMeters(latitudeLongitude);
            var center = LatLonToMeters(centerLatitudeLongitude);
            var local = new Vector3((float)((point.x - center.x) * scale), 0f, (float)((point.y - center.y) * scale));
            return transform.position + local;
        }

        public Vector2d WorldToGeoPosition(Vector3 realworldPoint)
        {
            var scale = _options.scalingOptions.unityTileSize / TileSizeInMeters();
            var local = realworldPoint - transform.position;
            var center = LatLonToMeters(centerLatitudeLongitude);
            return MetersToLatLon(new Vector2d(center.x + local.x / scale, center.y + local.z / scale));
        }

        double TileSizeInMeters() => EarthCircumference / Math.Pow(2, zoom);

        /// <summary>Web Mercator metres: x east, y north.</summary>
        static Vector2d LatLonToMeters(Vector2d latLon)
        {
            const double r = EarthCircumference / (2 * Math.PI);
            var lat = Math.Max(-85.05112878, Math.Min(85.05112878, latLon.x));
            var x = latLon.y * Math.PI / 180 * r;
            var y = Math.Log(Math.Tan((90 + lat) * Math.PI / 360)) * r;
            return new Vector2d(x, y);
        }

        static Vector2d MetersToLatLon(Vector2d m)
        {
            const double r = EarthCircumference / (2 * Math.PI);
            var lon = m.x / r * 180 / Math.PI;
            var lat = (2 * Math.Atan(Math.Exp(m.y / r)) - Math.PI / 2) * 180 / Math.PI;
            return new Vector2d(lat, lon);
        }

        static Vector2d ParseLocation(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return new Vector2d(0, 0);
            var parts = text.Split(',');
            double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat);
            double lon = 0;
            if (parts.Length > 1) double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
            return new Vector2d(lat, lon);
        }

        static string Format(Vector2d latLon) => string.Format(CultureInfo.InvariantCulture, "{0},{1}", latLon.x, latLon.y);
    }
}
