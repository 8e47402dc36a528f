/*
 * Lists the given save-file names in a label and shows the dialog until it is closed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SaveDataResetDialog : MonoBehaviour
{
    public Text SaveFileLabel;

    public void Show(List<string> loadedDataCorrupt)
    {
        for (int i = 0; i < loadedDataCorrupt.Count; i++)
        {
            // The separator goes only between entries, so ["a", "b"] appends "a, b"; an empty list
            // appends nothing but still shows the dialog.
            if(i > 0)
            {
                SaveFileLabel.text += ", ";
            }
            SaveFileLabel.text += loadedDataCorrupt[i];
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnCloseButtonClicked()
    {
        Hide();
    }
}
