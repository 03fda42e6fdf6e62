/*
 * Reads a new password and its confirmation, and checks that both are filled in, that they match
 * and that the password meets the pattern.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Text.RegularExpressions;
using Newtonsoft.Json;

public class NewAccount1Screen : MonoBehaviour
{
	[SerializeField] InputField inputPassword;
	[SerializeField] InputField inputConfirmPassword;		
	/// <summary>
	/// Needs at least one lowercase letter, one uppercase letter, one digit and one of
	/// #?!@$%^&amp;*-, with 8 to 16 characters in all; for example "Abcdef1!" matches.
	/// </summary>
	Regex passwordFormat = new Regex(@"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*?[#?!@$%^&*-]).{8,16}$");

	public string GetNewPassword()
	{
		return inputPassword.text;
	}

	public bool CheckInput()
	{
		if (string.Compare(inputPassword.text, inputConfirmPassword.text) != 0)
		{
			return false;
		}
		return true;
	}

	public bool CheckField()
	{
		if (inputPassword.text == "" || inputConfirmPassword.text == "")
		{
			return false;
		}
		return true;
	}

	public bool ValidatePassword()
	{
		return passwordFormat.IsMatch(inputPassword.text);
	}
}
