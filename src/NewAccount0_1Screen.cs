/*
 * Returns the entered token and reports whether the field has any text.
 */
using UnityEngine;
using UnityEngine.UI;



public class NewAccount0_1Screen : MonoBehaviour
{
	[SerializeField] InputField inputToken;

	void Start()
	{
		
	}

	void Update()
	{
		
	}

	public string GetToken()
	{
		return inputToken.text;
	}

	public bool CheckField()
	{
		if (string.IsNullOrEmpty(inputToken.text))
		{
			return false;
		}
		return true;
	}
}
