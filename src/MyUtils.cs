/*
 * Static helpers shared across the game. They cover distances and ballistic launch velocities
 * under Physics.gravity, sphere-cast area queries, reflection-based list copies, time, ordinal,
 * money and size text, weighted and non-repeating random picks, and string truncation by character
 * weight or pixel width. Also here are sort-order bumps, DOTween value tweens, prices from the
 * Purchaser singleton, unit scaling, dropdown filling and async texture loading. The class holds
 * no fields; each method works only on its arguments, Unity globals and the named libraries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System.Linq;
using System.IO;
using UniRx;
using UniRx.Async;
using UnityEngine.Networking;

public class MyUtils
{

    /// <summary>
    /// get distance 2 vector 3 same y
    /// </summary>
    /// <param name="start"></param>
    /// <param name="destination"></param>
    /// <returns></returns>
    public static float DistanceSameY(Vector3 start, Vector3 destination)
    {
        // Moving start to destination's height leaves only the horizontal distance, so (0,5,0) to
        // (3,0,4) gives 5 rather than about 7.07.
        Vector3 vectorStart = start;
        vectorStart.y = destination.y;
        return Vector3.Distance(vectorStart, destination);
    }



    /// <summary>
    /// get distance 2 vector 3
    /// </summary>
    /// <param name="start"></param>
    /// <param name="destination"></param>
    /// <returns></returns>
    public static float Distance(Vector3 start, Vector3 destination)
    {
        return Vector3.Distance(start, destination);
    }
    /// <summary>
    /// Change B.y = A.y
    /// </summary>
    /// <returns></returns>
    public static Vector3 FormatVector3SameY(Vector3 A, Vector3 B)
    {
        // B is a struct copy, so the caller's vector is untouched; the result keeps B's x and z
        // with A's height.
        B.y = A.y;
        return B;
    }

    /// <summary>
    /// Wraps the array in a list and delegates, so each element is still cloned field by field.
    /// </summary>
    public static List<T> CopyList<T>(T[] origin) where T : class, new()
    {
        List<T> target = new List<T>();
        target.AddRange(origin);
        return CopyList<T>(target);
    }

    /// <summary>
    /// copy list
    /// </summary>
    /// <param name="origin"></param>
    /// <returns></returns>
    public static List<T> CopyList<T>(List<T> origin) where T : class, new()
    {
        List<T> target = new List<T>();
        // Each item becomes a new T with its public fields copied; fields holding references point
        // to the same objects as the originals.
        foreach (T origin_item in origin)
        {
            T target_item = new T();
            target_item = CopyAllTo(origin_item, target_item);
            target.Add(target_item);
        }
        return target;
    }

    /// <summary>
    /// copy all source to target (all public field)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="target"></param>
    public static T CopyAllTo<T>(T source, T target)
    {
        // Walks the fields of the static type T with GetFields(), so properties, non-public fields
        // and fields declared only on a subclass are not copied.
        Type type = typeof(T);

        foreach (System.Reflection.FieldInfo fieldInfo in type.GetFields())
        {

            type.GetField(fieldInfo.Name).SetValue(target, fieldInfo.GetValue(source));
        }
        return target;
    }



    /// <summary>
    /// Lấy số giây trong ngày
    /// </summary>
    /// <returns></returns>
    public static int GetTimeToEndDay(DateTime now)
    {
        // Returns the seconds left until midnight. For example, 18:30:15 gives 86400 − 66615 =
        // 19785, and exactly 00:00:00 gives 86400.
        return (24 * 60 * 60) - ((now.Hour * 60 * 60) + (now.Minute * 60) + (now.Second));
    }

    public static string ConvertSecoundToTime(int seconds, bool isShowFull)
    {
        string text = "";
        if (isShowFull)
        {
            if (seconds == 0)
            {
                return "00:00:00";
            }

            // Pads hours, minutes and seconds to two digits, so 3725 gives 01:02:05.
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds, t.Milliseconds);
        }
        else
        {
            text = ConvertSecoundToTime(seconds);
        }
        return text;
    }
    /// <summary>
    /// convert secound to time
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public static string ConvertSecoundToTime(int seconds)
    {
        // Starts from the largest unit reached and drops only the trailing zero parts. So 90000
        // gives "1d 1h", 3600 gives "1h", 3725 gives "1h 2m 5s" and 45 gives "45s", while 86405
        // keeps its inner zeros as "1d 0h 0m 5s".
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        string text = "";
        var minnutes = 60;
        var hour = minnutes * 60;
        var day = hour * 24;
        if (seconds >= day)
        {
            if (t.Seconds == 0 && t.Minutes == 0 && t.Hours == 0)
            {
                text = string.Format("{0}d", t.Days);
            }
            else if (t.Seconds == 0 && t.Minutes == 0)
            {
                text = string.Format("{0}d {1}h", t.Days, t.Hours);
            }
            else if (t.Seconds == 0)
            {
                text = string.Format("{0}d {1}h {2}m", t.Days, t.Hours, t.Minutes);
            }
            else
            {
                text = string.Format("{0}d {1}h {2}m {3}s", t.Days, t.Hours, t.Minutes, t.Seconds);
            }
        }
        else if (seconds >= hour)
        {
            if (t.Seconds == 0 && t.Minutes == 0)
            {
                text = string.Format("{0}h", t.Hours);
            }
            else if (t.Seconds == 0)
            {
                text = string.Format("{0}h {1}m", t.Hours, t.Minutes);
            }
            else
            {
                text = string.Format("{0}h {1}m {2}s", t.Hours, t.Minutes, t.Seconds);
            }
        }

        else if (seconds >= minnutes)
        {
            if (t.Seconds == 0)
            {
                text = string.Format("{0}m", t.Minutes);
            }
            else
            {
                text = string.Format("{0}m {1}s", t.Minutes, t.Seconds);
            }
        }
        else
        {
            text = string.Format("{0}s", t.Seconds);
        }
        return text;
    }

    /// <summary>
    /// convert value number to time
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public static string ConvertToTime(int seconds)
    {
        if (seconds == 0)
        {
            return "00:00";
        }
        // The sign is taken before Abs, so 75 gives "+01:15" and −75 gives "-01:15".
        string sign = seconds > 0 ? "+" : "-";
        seconds = Math.Abs(seconds);
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        string text = string.Format("{0}{1:D2}:{2:D2}", sign, t.Minutes, t.Seconds);
        return text;
    }


    /// <summary>
    /// get player childrend
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="radiusCast"></param>
    /// <returns></returns>
    public static List<GameObject> GetPlayerInYourArea(Vector3 pos, float radiusCast = 4, bool foundEnemy = false)
    {
        // A sweep of length 0 on a mask with only bit 11 set, so only colliders touching the
        // sphere at pos are returned. A GameObject with several colliders can appear several
        // times.
        LayerMask layerCastAll = 1 << 11;
        RaycastHit[] raycastHits = Physics.SphereCastAll(pos, radiusCast, Vector3.up, 0, layerCastAll);
        List<GameObject> list = new List<GameObject>();
        foreach (RaycastHit rh in raycastHits)
        {
            list.Add(rh.collider.gameObject);
        }
        return list;
    }

    /// <summary>
    /// get component in your area
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="layerCastAll"></param>
    /// <param name="radiusCast"></param>
    /// <returns></returns>
    public static List<RaycastHit> GetRaycastHitInYourArea<T>(Vector3 pos, LayerMask layerCastAll, float radiusCast = 4) where T : class, new()
    {
        RaycastHit[] raycastHits = Physics.SphereCastAll(pos, radiusCast, Vector3.up, 0, layerCastAll);
        List<RaycastHit> list = new List<RaycastHit>();
        foreach (RaycastHit rh in raycastHits)
        {
            // A hit is kept when T is found on the collider's object or any parent, so one object
            // made of several colliders can add several hits.
            var t = rh.collider.GetComponentInParent<T>();
            if (t != null)
            {
                list.Add(rh);
            }
        }
        return list;
    }

    /// <summary>
    /// trả về tiền format
    /// </summary>
    /// <param name="money"></param>
    /// <returns></returns>
    public static string FormatMoney(int money)
    {
        // The "0,0" format groups thousands with the current culture's separator and shows at
        // least two digits, so 5 gives "05".
        return money.ToString("0,0");
    }


    /// <summary>
    /// random theo array phần trăm
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static int RandomByListPercent(int[] list, int ran = -1)
    {

        // tmp holds running totals after a leading 0, so weights {20, 30, 50} become {0, 20, 50,
        // 100}. Index i owns the range [tmp[i], tmp[i+1]).
        int[] tmp = new int[list.Length + 1];
        tmp[0] = 0;
        int count = 0;
        for (int i = 1; i <= list.Length; i++)
        {
            count += list[i - 1];
            tmp[i] = count;
        }

        //Generate Random from 0 to Max Number
        if (ran == -1)
        {
            // The default roll is 0 to 99, so the weights are read as percentages meant to total
            // 100.
            ran = UnityEngine.Random.Range(0, 100);
        }
        // With {20, 30, 50} and ran 60, the check 50 ≤ 60 < 100 picks index 2. A roll at or above
        // the total, such as 85 against weights summing to 80, matches no range and returns −1. A
        // zero weight gives an empty range and is never picked.
        for (int i = 0; i < tmp.Length - 1; i++)
        {
            if (tmp[i] <= ran && ran < tmp[i + 1])
            {
                return i;
            }
        }
        //Unexpected
        return -1;
    }

    /// <summary>
    /// Ray cast
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="isEnemy"></param>
    /// <param name="onHit"></param>
    public static void RayCast(Vector3 start, Vector3 end, bool isEnemy, Action<Vector3> onHit)
    {
        LayerMask wallMask = 1 << 11;
        RaycastHit hit;

        Physics.Raycast(new Ray(start + (end - start).normalized, (start - end).normalized), out hit, 2, wallMask);
    }

    /// <summary>
    /// Get velocity by time
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="time"></param>
    /// <param name="velocity"></param>
    public static void GetVelocityByTime(Vector3 start, Vector3 end, float time, out Vector3 velocity)
    {
        // Solves for a launch that reaches end after time seconds. Horizontal speeds are distance
        // over time, and vertically dy = vy·t + ½·g·t² gives vy = (dy − ½·g·t²)/t. For example, dy
        // 0, t 1 and g −9.81 give vy 4.905. time must be non-zero.
        velocity.x = (end.x - start.x) / time;
        velocity.z = (end.z - start.z) / time;
        velocity.y = (end.y - start.y - (0.5f * Physics.gravity.y * time * time)) / time;

    }

    /// <summary>
    /// Get velocity by anpha
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="velocity"></param>
    public static void GetVelocityByAnpha(Vector3 start, Vector3 end, float anpha, out Vector3 velocity)
    {
        var A = end.z - start.z;
        var B = end.x - start.x;
        var C = end.y - start.y;

        // The flight time comes from angle anpha in degrees over the x offset B: t = √(2(B·tan α −
        // dy)/g). For example, B 10, α 45, dy 0 and g 9.81 give t ≈ 1.43 and vx = vy ≈ 7.0. If
        // B·tan α is below dy, the root is negative and the result is NaN.
        var time = Mathf.Sqrt(2 * (B * Mathf.Tan(Mathf.Deg2Rad * anpha) - C) / -Physics.gravity.y);
        velocity.x = B / time;
        velocity.z = A / time;
        velocity.y = (C - 0.5f * Physics.gravity.y * time * time) / time;
    }


    /// <summary>
    /// Get velocity by max position reach
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="velocity"></param>
    public static void GetVelocityByMaxPositionReach(Vector3 start, Vector3 end, float maxY, out Vector3 velocity)
    {
        // maxY is the apex height above the higher endpoint. vy = √(2g·rise) climbs from start to
        // the apex, and the horizontal time is the rise time vy/g plus the fall time from the apex
        // to end. For example, start (0,0,0), end (10,0,0), maxY 5 and g 9.81 give vy ≈ 9.90,
        // about 1.01 s each way, and vx ≈ 4.95.
        float unitGravity = -Physics.gravity.y;

        float minY = start.y >= end.y ? end.y : start.y;
        float deltaStart = start.y - minY;
        float deltaMaxY = start.y >= end.y ? deltaStart + maxY : end.y - minY + maxY;
        float deltaX = end.x - start.x;
        velocity.y = Mathf.Sqrt((deltaMaxY - deltaStart) * 2 * unitGravity);
        velocity.x = deltaX / (velocity.y / unitGravity + Mathf.Sqrt(2 * (start.y >= end.y ? deltaMaxY : maxY) / unitGravity));
        velocity.z = (end.z - start.z) / (velocity.y / unitGravity + Mathf.Sqrt(2 * (start.y >= end.y ? deltaMaxY : maxY) / unitGravity));

    }

    /// <summary>
    /// use your random
    /// </summary>
    /// <returns></returns>
    public static int RandomInt(int from, int to)
    {
        // The upper bound is exclusive, so (0, 3) returns 0, 1 or 2.
        return UnityEngine.Random.Range(from, to);
    }

    public static void SaveEditor(UnityEngine.Object obj)
    {
    }

    /// <summary>
    /// Get type random list with number
    /// </summary>
    public static List<int> GetListIndexNotSameType(int lengthList, int minNumber = 0, int maxNumber = 52)
    {
        // Picks lengthList distinct values from [minNumber, maxNumber) by removing each pick from
        // the pool. lengthList must not exceed the pool size, because once the pool is empty
        // Random.Range(0, 0) returns 0 and indexing the empty list throws.
        List<int> listNumberInput = new List<int>();
        for (int i = minNumber; i < maxNumber; i++)
        {
            listNumberInput.Add(i);
        }

        List<int> list = new List<int>();
        for (int i = 0; i < lengthList; i++)
        {
            int index = UnityEngine.Random.Range(0, listNumberInput.Count);
            list.Add(listNumberInput[index]);
            listNumberInput.RemoveAt(index);
        }

        return list;
    }

    /// <summary>
    /// rotate v2
    /// </summary>
    /// <param name="v"></param>
    /// <param name="delta"></param>
    /// <returns></returns>
    public static Vector2 rotate(Vector2 v, float delta)
    {
        // Rotates counter-clockwise by delta in radians, so (1,0) turned by π/2 gives about (0,1).
        return new Vector2(
            v.x * Mathf.Cos(delta) - v.y * Mathf.Sin(delta),
            v.x * Mathf.Sin(delta) + v.y * Mathf.Cos(delta)
        );
    }

    /// <summary>
    /// random get index list
    /// </summary>
    /// <param name="maxLength"></param>
    /// <returns></returns>
    public static List<int> RandomIndexInList(int maxLength)
    {
        // Returns a random order of 0..maxLength−1 by drawing and removing from a pool. Lengths of
        // 0 or 1 return null, not a list.
        if (maxLength <= 1)
            return null;
        List<int> listIndex = new List<int>();
        for (int i = 0; i < maxLength; i++)
        {
            listIndex.Add(i);
        }
        List<int> list = new List<int>();
        for (int i = 0; i < maxLength; i++)
        {
            int index = UnityEngine.Random.Range(0, listIndex.Count);
            list.Add(listIndex[index]);
            listIndex.RemoveAt(index);
        }
        return list;
    }


    /// <summary>
    /// chữ in hoa ở đầu
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string StringToTitle(string str)
    {
        if (str.Length == 0)
            return str;
        if (str.Length == 1)
            return str.ToUpper();
        // Capitalises the first character and lowercases the rest, so "hELLO" gives "Hello".
        return Char.ToUpper(str[0]) + str.Substring(1).ToLower();
    }

    /// <summary>
    /// Set order 
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="orderAdd"></param>
    public static void SetOrderHighest(GameObject obj, int orderAdd = 100)
    {
        // Adds to the current order rather than setting it, so calling twice adds orderAdd twice.
        // Inactive children are included, and particle renderers and canvases shift together,
        // which keeps their relative order.
        var particles = obj.GetComponentsInChildren<ParticleSystemRenderer>(true);
        foreach (var item in particles)
        {
            item.sortingOrder += orderAdd;
        }
        var canvas = obj.GetComponentsInChildren<Canvas>(true);
        foreach (var item in canvas)
        {
            item.sortingOrder += orderAdd;
        }
    }

    /// <summary>
    /// random ID
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    public static string RandomID(int size)
    {
        var chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        var stringChars = new char[size];
        // Draws each character from 26 capital letters and 10 digits with Unity's Random; a size
        // of 0 gives an empty string.
        for (var i = 0; i < stringChars.Length; i++)
        {
            stringChars[i] = chars[UnityEngine.Random.Range(0, chars.Length)];
        }
        return new string(stringChars);
    }

    /// <summary>
    /// 11 -> 11th
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public static string NumberToRankOrdinal(int num, bool isChangeSizeAndColor = true, int size = 55, string color = "#4B2836")
    {
        if (num <= 0)
        {
            return num.ToString();
        }

        string suf = "th";
        // Using num % 100 keeps "th" for 11, 12, 13 and 111 to 113. Otherwise the last digit picks
        // st, nd or rd, so 22 gives "22nd". The suffix is wrapped in size and colour rich-text
        // tags unless isChangeSizeAndColor is false.
        int ones = num % 100;
        if (ones < 11 || ones > 13)
            switch (num % 10)
            {
                case 1:
                    suf = "st";
                    break;
                case 2:
                    suf = "nd";
                    break;
                case 3:
                    suf = "rd";
                    break;
                default:
                    suf = "th";
                    break;
            }

        string text = isChangeSizeAndColor ? string.Format("<size={0}><Color={1}>{2}</color></size>", size, color, suf) : suf;
        return num.ToString() + text;
    }

    /// <summary>
    /// Tween value
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="OnUpdate"></param>
    /// <param name="OnComplete"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    public static TweenerCore<float, float, FloatOptions> TweenValue(float from, float to, Action<float> OnUpdate = null, Action OnComplete = null, float time = 1)
    {
        // The getter reads the captured from and the setter writes back to it, so DOTween sees the
        // changing value. Each step goes to OnUpdate, and completion calls OnComplete if it was
        // given.
        return DOTween.To(() => from, (x) =>
        {
            from = x;
            OnUpdate?.Invoke(x);
        }, to, time).OnComplete(() =>
        {
            OnComplete?.Invoke();
        });
    }

    /// <summary>
    /// Get price format
    /// </summary>
    /// <returns></returns>
    public static string GetPricePurchase(string productId, float priceDefault)
    {
        float price = priceDefault;
        // Falls back to priceDefault formatted as currency in the current culture. An empty
        // productId skips the lookup, and an empty store string keeps the fallback. The base
        // Purchaser returns "" unless a subclass overrides it, and a non-empty id needs a
        // Purchaser in the scene.
        string priceStr = price.ToString("C");
        if (productId != "")
        {
            string priceFormat = SingletonMonoBehaviour<Purchaser>.Instance.GetPriceLocalized(productId);
            if (priceFormat != "")
            {
                priceStr = priceFormat;
            }
        }
        return priceStr;
    }

    /// <summary>
    /// Convert Cadence to Speed
    /// </summary>
    /// <param name="cadence"></param>
    /// <returns></returns>
    public static float ConvertCadenceToSpeed(float cadence)
    {
        //1 kilometor swim ~ 2.3 revolution
        float distanceSwimPerRevolution = 2.3f;
        //1 channel is 2000milimeter
        int metterPercentageUnit = 2000;
        //milimeter/micro-second | convert to meter/ hour
        return cadence * distanceSwimPerRevolution * metterPercentageUnit * 0.000001f * 60;
    }

    /// <summary>
    /// Plain scaling: wheelRevolution × 1 × 2000 × 0.000001 × 60 = wheelRevolution × 0.12, so 100
    /// gives 12.
    /// </summary>
    public static float ConvertWheelRevolutionToSpeed(float wheelRevolution)
    {
        //Một vòng xe đạp từ 2.0m đến 2.2m
        float wheelSizePerRevolution = 1f;
        //1 channel is 2000milimeter
        int metterPercentageUnit = 2000;
        //milimeter/micro-second | convert to meter/ hour
        return wheelRevolution * wheelSizePerRevolution * metterPercentageUnit * 0.000001f * 60;
    }

    public static float ConvertWheelRevolutionToCadence(float wheelRevolution)
    {
        //1 kilometor swim ~ 2.3 revolution
        float distanceSwimPerRevolution = 2.3f;
        // Divides by 2.3, so 23 gives 10.
        return wheelRevolution / distanceSwimPerRevolution;
    }

    public static void AddDataDropdown(Dropdown dr, int min, int max, bool isReverse = false)
    {
        // Replaces the options and puts an empty entry first, so real values start at index 1.
        // Values run from min up to max − 1, or when reversed from max down to min + 1: min 1 and
        // max 4 give 1, 2, 3 or 4, 3, 2.
        dr.options = new List<Dropdown.OptionData>();
        dr.options.Add(new Dropdown.OptionData(""));
        for (int i = min; i < max; i++)
        {
            dr.options.Add(new Dropdown.OptionData(((isReverse ? (min + (max - i)) : i)).ToString()));
        }
        dr.RefreshShownValue();
    }


    /// <summary>
    /// conver bytes to KB, MB, GB
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="decimals"></param>
    /// <returns></returns>
    public static string FormatBytes(double bytes, int decimals = 2)
    {
        if (bytes == 0)
        {
            return "0 Bytes";
        }

        var k = 1024;
        var dm = decimals < 0 ? 0 : (decimals);
        var sizes = new string[] { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        // i is the power of 1024 at or below bytes, found as floor(log(bytes)/log(1024)); 1536
        // gives i = 1 and 1.5. A negative decimals value is clamped to 0.
        var i = Mathf.FloorToInt(Mathf.Log((float)bytes) / Mathf.Log((float)k));

        var result = bytes / Mathf.Pow((float)k, i);
        // Rounds through an N-format string and parses it back in the current culture, so trailing
        // zeros drop: 1536 shows "1.5 KB", not "1.50 KB".
        result = System.Double.Parse(result.ToString("N" + dm.ToString()));

        return result.ToString() + " " + sizes[i];

    }

    /// <summary>
    /// Get texture from local file
    /// </summary>
    /// <param name="path"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static async UniTask<Texture2D> GetTextureFromLocalFile(string path, IProgress<float> progress = null)
    {
        // Returns a 1×1 texture when the file is missing. Otherwise LoadImage fills it from bytes
        // fetched through UniRx's web-request observable. Either way it is named after the file
        // when a name can be taken from path.
        var texture = new Texture2D(1, 1);
        if (System.IO.File.Exists(path))
        {
            //Load file throue URL
            var bytes = await ObservableUnityWebRequest.GetBytesAsObservable(path, null, progress);
            texture.LoadImage(bytes as byte[]);
        }

        var name = System.IO.Path.GetFileName(path);

        if (!string.IsNullOrEmpty(name))
        {
            texture.name = name;
        }

        return texture;
    }

    /// <summary>
    /// cắt string lại lấy bao nhiêu chữ số
    /// </summary>
    /// <param name="text"></param>
    /// <param name="maxLength"></param>
    /// <returns></returns>
    public static string TruncateText(string text, int maxLength, bool isShowDot = true)
    {
        // Characters with codes 65 to 122 count 1 and all others count 2, and the loop stops at
        // the first one that passes maxLength. For "abcdefgh" with maxLength 5 it stops at 'f'
        // with 6 characters counted, giving "abc...", or "abcdef" when isShowDot is false.
        var currentLength = 0;
        var currenMaxLength = 0;
        for (var i = 0; i < text.Length; i++)
        {
            //65 - 122 normal ascii lower and upperCase length = 1
            var ascii = (int)text[i];
            if (ascii >= 65 && ascii <= 122)
            {
                currentLength++;
            }
            else
            {
                currentLength += 2;
            }
            currenMaxLength++;
            if (currentLength > maxLength)
            {
                break;
            }
        }
        if (currentLength > maxLength)
        {
            var newText = text.Substring(0, currenMaxLength - 3) + "...";
            Debug.Log(string.Format("Trungcate string: {0}, length: {1}_{2}", newText, newText.Length, maxLength));
            if (!isShowDot)
                return text.Substring(0, currenMaxLength);
            return text.Substring(0, currenMaxLength - 3) + "...";
        }

        return text;
    }

    /// <summary>
    /// truncate by pixel width
    /// </summary>
    /// <param name="text"></param>
    /// <param name="font"></param>
    /// <param name="maxWidth"></param>
    /// <returns></returns>
    public static string TruncateByPixelWidth(string text, UnityEngine.Font font, int maxWidth)
    {
        var gUIStyle = new GUIStyle();
        gUIStyle.font = font;
        // Measures with a GUIStyle using font, then drops one character at a time from the end
        // until the shorter text fits and adds "...". Only the kept text is measured, not the
        // dots, and an empty prefix of width 0 ends the loop with just "...".
        Vector2 chatlength = gUIStyle.CalcSize(new GUIContent(text));
        if (chatlength.x <= maxWidth)
            return text;

        for (int i = text.Length - 1; i >= 0; i--)
        {
            var temp = text.Substring(0, i);
            chatlength = gUIStyle.CalcSize(new GUIContent(temp));
            if (chatlength.x <= maxWidth)
            {
                return temp + "...";
            }
        }
        return text;
    }


    public static string FormatCourseLength(float courseLength)
    {
        // Lengths of 1000 or more switch to km with two decimals, so 1500 gives "1.50km" and 999
        // gives "999.00m". The unit sits in a rich-text size tag.
        if (courseLength <= 0)
        {
            return "0.00<size=30>m</size>";
        }
        var value = courseLength / 1000f;
        if (value >= 1)
        {
            return value.ToString("N2") + "<size=30>km</size>";
        }
        return courseLength.ToString("N2") + "<size=30>m</size>";
    }

    /// <summary>
    /// get distance to activity
    /// </summary>
    /// <param name="m"></param>
    /// <param name="maxDistance"></param>
    /// <returns></returns>
    public static double GetValidDistance(double m, double maxDistance)
    {
        // Values under 100 return as given. From 100 up they are divided by 1000 and capped at
        // maxDistance, so 2500 gives 2.5 and, with maxDistance 2, 5000 gives 2.
        if (m < 100)
        {
            return m;
        }

        double km = m / 1000;
        km = km >= maxDistance ? maxDistance : km;
        return km;
    }

}
