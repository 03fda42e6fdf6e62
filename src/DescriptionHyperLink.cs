using System.Text;
using System.Text.RegularExpressions;

using RBLib;

using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 하이퍼링크 동작시키는 스크립트
/// </summary>
public class DescriptionHyperLink : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] TextMeshProUGUI tmpText;

    [SerializeField] Text uguiText;

    string strUGUIText = string.Empty;

    /// <summary>
    /// 클릭시에 라인정보를 가져와서 링크아이디를 가져와 오픈해준다.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // A null camera matches a Screen Space Overlay canvas; other canvas modes need their
        // camera here.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(tmpText, eventData.position, null);
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = tmpText.textInfo.linkInfo[linkIndex];
            // The link ID is the URL that DetectLinks wrote into the link tag.
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }

    /// <summary>
    /// 이벤트 관련 컴포넌트는 자동설정할 수가 없습니다.
    /// OnEnable로 자동설정하고 uGUI Text는 제거합니다.
    /// </summary>
    private void OnEnable()
    {
        gameObject.SetActive(true);
        uguiText.SetActive(false);
    }

    /// <summary>
    /// UGUI의 Text에 값이 들어가면 이에 따른 텍스트를 만들어서 연결해준다.
    /// </summary>
    private void Update()
    {
        // Comparing with the cached copy rebuilds the TMP text only when the uGUI text changes,
        // not every frame.
        if (!strUGUIText.Equals(uguiText.text))
        {
            strUGUIText = uguiText.text;
            // Literal backslash-n sequences become real line breaks before links are detected.
            tmpText.text = strUGUIText.Replace("\\n", "\n");
            tmpText.text = DetectLinks(tmpText.text);
        }
    }

    /// <summary>
    /// 인풋을 통해서 Url만 추출형태로 반환합니다.
    /// </summary>
    /// <param name="input">텍스트 전부</param>
    /// <returns>Url이 존재하는 텍스트</returns>
    private string DetectLinks(string input)
    {
        // Leading and trailing whitespace is dropped from the shown text.
        input = input.Trim();

        // \S+ stops only at whitespace, so punctuation stuck to a URL becomes part of the link.
        MatchCollection matches = Regex.Matches(input, @"(https?://\S+)");

        StringBuilder result = new StringBuilder();
        int lastIndex = 0;

        foreach (Match match in matches)
        {
            string url = match.Groups[0].Value;

            if (url.Length > 0 && url[url.Length - 1] == ' ')
            {
                url = url.Substring(0, url.Length - 1);
            }

            // Copies the text between matches; lastIndex marks the end of the previous match.
            result.Append(input.Substring(lastIndex, match.Index - lastIndex));
            string linkTag = $"<link=\"{url}\"><color=blue><u>{url}</u></color></link>";
            result.Append(linkTag);
            lastIndex = match.Index + match.Length;

            Debug.Log($"<color=blue>URL: {url}</color>");
            Debug.Log($"<color=lime>linkTag: {linkTag}</color>");
        }

        // Appends what follows the last URL, or the whole input when nothing matched.
        result.Append(input.Substring(lastIndex));

        return result.ToString();
    }
}
