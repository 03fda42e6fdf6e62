/*
 * Declares UnityEvent types that carry either a Color or three float values.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

[System.Serializable] public class ColorChangedEvent : UnityEvent<Color> {};
public class HSVChangedEvent : UnityEvent<float, float, float> {};
