/*
 * Loads key-value text pairs from a JSON file in StreamingAssets into a dictionary, then writes
 * the matching value into each registered Text, using that Text object's name as the key.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LocalizationData    {
	public LocalizationItem[] items;

	}

[System.Serializable]
public class LocalizationItem
{
	public string key;
	public string value;

}

public class LocalizationManager : MonoBehaviour
{
	public GameObject languagePanel;
	public static LocalizationManager instance;
	public  Dictionary<string, string> localizedText;
	public List<Text>localizedTextList;
	void Awake()
	{
		instance = this;
	}
	/// <summary>
	/// The dictionary is replaced before the file check, so a missing file leaves it empty and
	/// leaves the labels unchanged.
	/// </summary>
	public void loadLocalizedText(string fileName)
	{
		localizedText = new Dictionary<string, string>();
		 string filepath = Path.Combine(Application.streamingAssetsPath, fileName);
		if (File.Exists(filepath))
		{
			string dataAsJson = File.ReadAllText(filepath);
			LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);

			for (int i = 0; i < loadedData.items.Length; i++)
			{
				// A key listed twice keeps its later value.
				localizedText[loadedData.items[i].key] = loadedData.items[i].value;
			}
			Debug.Log("localizedText " + localizedText.Count);

			setLocalizedValue();
		}
		else
		{
			Debug.Log("Can not find file!");
		}

	}
	/// <summary>
	/// An unknown key returns the fixed placeholder "Loclizes Text" rather than failing.
	/// </summary>
	public string getLoclizedValue(string key)
	{
		Debug.Log("getLoclizedValue " + key);
		string result = "Loclizes Text";
		if (localizedText.ContainsKey(key))
		{
			result = localizedText[key];
	
		}
		return result;
	}

	public void setLocalizedValue()
	{
		Debug.Log("setLocalizedValue ");

		for (int i = 0; i < localizedTextList.Count; i++)
		{
			// A Text object named "play" shows the value stored under the key "play".
			localizedTextList[i].text = getLoclizedValue(localizedTextList[i].name);
		}
	}

	public void panelOpen()
    {
		languagePanel.SetActive(true);
    }
	public void cancle()
    {
		languagePanel.SetActive(false);
    }

}
