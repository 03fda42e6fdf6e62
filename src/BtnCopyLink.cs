/*
 * When a child Button is clicked, copies this object's Text through UniClipboard, dropping
 * everything up to the first colon plus one more character, so "Link: abc" copies "abc". Text
 * without a colon is copied whole.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BtnCopyLink : MonoBehaviour
{
    Text parText;
    Button btnCpLink;

    void Awake()
    {
        parText = GetComponent<Text>();

        btnCpLink = GetComponentInChildren<Button>();
        if (btnCpLink)
        {
            btnCpLink.onClick.AddListener(CopyToClipBoard);
        }


    }

    private void CopyToClipBoard()
    {
        string CurTextStr = parText.text;

        int cutIndex = 0;//find the :then cut
        bool foundColon = false;
        foreach (char c in parText.text)
        {
            if (c == ':')
            {
                cutIndex += 2;
                foundColon = true;
                break;
            }
            else
            {
                cutIndex++;
            }
        }

        if (!foundColon)
        {
            cutIndex = 0;
        }
        // Keeps Remove in range when the colon ends the text: "a:" gives 3, which is capped to 2,
        // so an empty string is copied.
        cutIndex = Mathf.Min(cutIndex, parText.text.Length);

        if (cutIndex > 0)
        {
            CurTextStr = parText.text.Remove(0, cutIndex);

            UniClipboard.SetText(CurTextStr);
        }
        else
        {
            CurTextStr = parText.text;

            UniClipboard.SetText(CurTextStr);
        }
    }
}
