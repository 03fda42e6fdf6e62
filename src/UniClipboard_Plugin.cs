using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is the main interface for accessing the system clipboard in unity
/// </summary>
public class UniClipboard
{
    static IBoard _board;

    /// <summary>
    /// Created on first use and kept in a static field.
    /// </summary>
    static IBoard board
    {
        get {
            if (_board == null)
            {
                _board = new StandardBoard();
            }
            return _board;
        }
    }

    /// <summary>
    /// Sets the text on the clipboard
    /// </summary>
    /// <param name="str">the string to be copied to the system clipboard</param>
    public static void SetText(string str)
    {
        board.SetText(str);
    }

    /// <summary>
    /// Gets the text from the clipboard
    /// </summary>
    /// <returns>the string paste from the clipboard</returns>
    public static string GetText()
    {
        return board.GetText();
    }
}

internal class StandardBoard : IBoard
{
    static PropertyInfo m_systemCopyBufferProperty;

    /// <summary>
    /// Looks up GUIUtility.systemCopyBuffer by reflection, public first and then non-public, and
    /// caches the result. Throws when neither exists.
    /// </summary>
    static PropertyInfo GetSystemCopyBufferProperty()
    {
        if (m_systemCopyBufferProperty == null)
        {
            var type = typeof(GUIUtility);

            m_systemCopyBufferProperty = type.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.Public);

            if (m_systemCopyBufferProperty == null)
            {
                m_systemCopyBufferProperty = type.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic);
            }

            if (m_systemCopyBufferProperty == null)
            {
                throw new Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
            }
        }
        return m_systemCopyBufferProperty;
    }

    public void SetText(string str)
    {
        // The property is static, so the target object is null.
        GetSystemCopyBufferProperty().SetValue(null, str, null);
    }

    public string GetText()
    {
        return (string)GetSystemCopyBufferProperty().GetValue(null, null);
    }
}
