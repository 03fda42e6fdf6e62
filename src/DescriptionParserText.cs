using System.Text.RegularExpressions;

using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 하이퍼링크 처리를 해주는 스크립트
/// </summary>
public class DescriptionParserText : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] TextMeshProUGUI tmpText;

    [SerializeField] Text uguiText;

    string strUGUIText = string.Empty;

    /// <summary>
    /// 마우스커서가 아이템에 클릭했을 경우 <br/>
    /// Text와 연결된 링크 정보를 가져와서 브라우저 열기해준다.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // A null camera matches a Screen Space Overlay canvas only.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(tmpText, eventData.position, null);
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = tmpText.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }

    /// <summary>
    /// uGUI Text에 텍스트가 생성될 경우 해당컴포넌트의 값을 변경시켜준다.
    /// </summary>
    private void Update()
    {
        // Rebuilds only when the uGUI text differs from the cached copy.
        if (!strUGUIText.Equals(uguiText.text))
        {
            strUGUIText = uguiText.text;
            tmpText.text = strUGUIText.Replace("\\n", "\n");
            tmpText.text = DetectLinks(tmpText.text);
        }
    }

    private string DetectLinks(string input)
    {
        // Each URL becomes a link whose ID is the URL itself, which OnPointerClick opens. No
        // colour is added and the input is not trimmed.
        return new Regex(@"(https?://\S+)").Replace(input, match =>
        {
            string url = match.Value;

            string linkTag = $"<link=\"{url}\"><u>{url}</u></link>";
            return linkTag;
        });
    }
}
