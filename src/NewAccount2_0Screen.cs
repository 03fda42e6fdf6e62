/*
 * Two buttons pick the gender, male by default. Clicking one selects it, shows the other button's
 * pressed sprite, and stores the choice that GetGender returns as an eGender value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class NewAccount2_0Screen : MonoBehaviour
{
	[SerializeField] Button male;
	[SerializeField] Button female;

	bool isMale = true;

	void OnEnable()
	{
		
	}

	void Start()
	{
		male.onClick.AddListener(() =>
		{
			male.Select();
			female.image.sprite = female.spriteState.pressedSprite;
			isMale = true;
		});

		female.onClick.AddListener(() =>
		{
			female.Select();
			male.image.sprite = male.spriteState.pressedSprite;
			isMale = false;
		});
	}

	public int GetGender()
	{
		if (isMale)
		{
			return (int)eGender.GENDER_MALE;
		}
		else
		{
			return (int)eGender.GENDER_FEMALE;
		}
	}
}
