/*
 * Shows the translation of key in a TextMeshPro label, refreshed when enabled and on language
 * change.
 */
using TMPro;
using UnityEngine;

public class TMPLabelTranslate : MonoBehaviour, OnLanguageChange
{
	public string key;

	public TextMeshProUGUI label;

	public void OnEnable()
	{
		OnLanguageChange();
	}

	public void OnLanguageChange()
	{
		if (label == null)
		{
			label = GetComponent<TextMeshProUGUI>();
		}
		label.text = Language.Get(key);
	}
}
