/*
 * Reads the new email address and its confirmation field, and checks that both are filled in, that
 * they match and that the address matches the pattern.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Text.RegularExpressions;
using Newtonsoft.Json;

public class NewAccount0Screen : MonoBehaviour
{
	[SerializeField] InputField inputEmail;
	[SerializeField] InputField inputConfirmEmail;
	/// <summary>
	/// The ignore-case option is set, so letters of either case match.
	/// </summary>
	Regex mailFormat = new Regex(@"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$", RegexOptions.IgnoreCase);

	public string GetNewEmail()
	{
		return inputEmail.text;
	}

	public bool CheckInput()
	{
		// The comparison is case-sensitive, so addresses that differ only in case count as
		// different.
		if (string.Compare(inputEmail.text, inputConfirmEmail.text) != 0)
		{
			return false;
		}
		return true;
	}

	public bool CheckField()
	{
		// Only the empty string fails; a value made of spaces passes.
		if (inputEmail.text == "" || inputConfirmEmail.text == "")
		{
			return false;
		}
		return true;
	}

	public bool CheckMailFormat()
	{
		return mailFormat.IsMatch(inputEmail.text);
	}
}
