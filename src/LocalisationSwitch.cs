/*
 * Fills a Dropdown on the same GameObject with a fixed list of language names, selects the loaded
 * language, and on a new selection switches LocalizationManager to it and reloads scene 1.
 */
using System.Collections.Generic;
using Io.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LocalisationSwitch : MonoBehaviour
{
    private Dropdown dropdown;
    private List<Dropdown.OptionData> options;


    void Start()
    {
        dropdown = this.GetComponent<Dropdown>();

        options = new List<Dropdown.OptionData>()
        {
            new Dropdown.OptionData(SystemLanguage.Turkish.ToString()),
            new Dropdown.OptionData(SystemLanguage.Spanish.ToString()),
            new Dropdown.OptionData(SystemLanguage.Russian.ToString()),
            new Dropdown.OptionData(SystemLanguage.Portuguese.ToString()),
            new Dropdown.OptionData(SystemLanguage.Korean.ToString()),
            new Dropdown.OptionData(SystemLanguage.Japanese.ToString()),
            new Dropdown.OptionData(SystemLanguage.Italian.ToString()),
            new Dropdown.OptionData(SystemLanguage.French.ToString()),
            new Dropdown.OptionData(SystemLanguage.English.ToString()),
            new Dropdown.OptionData(SystemLanguage.Chinese.ToString()),
            new Dropdown.OptionData(SystemLanguage.Arabic.ToString())
        };

        dropdown.options = options;
        // FindIndex gives -1 if the loaded language is not in the list.
        dropdown.value = options.FindIndex(data => data.text == LocalizationManager.loadedLang.ToString());
        // The listener is added after the value is set, so selecting the initial language does not
        // trigger a switch.
        dropdown.onValueChanged.AddListener(Call);
    }

    private void Call(int index)
    {
        Debug.Log(options[index].text);
        // Each option text is a SystemLanguage name, so Enum.Parse in ChangeLang accepts it.
        // Reloading the scene runs Awake again in every LocalizationComponent, which applies the
        // new strings.
        LocalizationManager.ChangeLang(options[index].text);
        SceneManager.LoadScene(1);
    }

   

    void Update()
    {

    }
}
