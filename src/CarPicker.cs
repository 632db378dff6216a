/*
 * Lets the player paint a car part by part: a dropdown picks the part by index 0 to 5, and the
 * scene's PalettePicker edits that part's color in carColor. Start installs OnChangeColor as the
 * picker's callback, which OnDestroy clears, and localizes the dropdown labels. Changing the part
 * loads its stored color into the picker. Changing the color writes it back and raises
 * OnColorChange.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarPicker : MonoBehaviour
{
    public delegate void Callback(CarPicker picker);
    public event Callback OnColorChange;
    public Dropdown dropdown;
    public PalettePicker picker;
    public CarPaintData carColor = new CarPaintData();

    private void Start()
    {
        picker = FindObjectOfType<PalettePicker>();
        // This is an assignment rather than +=, so it replaces any callback set before.
        picker.OnChangeColor = OnChangeColor;
        picker.SetColor(carColor.Chasis, true);
        dropdown.onValueChanged.AddListener(OnValueChange);

        List<string> texts = new List<string>();
        // The option texts set on the dropdown serve as localization keys and are replaced with
        // their translations.
        foreach (Dropdown.OptionData data in dropdown.options)
            texts.Add(LocalizationMgr.Singleton.GetLocalizatedKey(data.text));
        dropdown.ClearOptions();
        dropdown.AddOptions(texts);
    }

    public void OnValueChange(int selection)
    {
        // Reads dropdown.value rather than the argument, and values outside 0 to 5 change nothing.
        // The case order must match the one in OnChangeColor.
        switch (dropdown.value)
        {
            case 0:
                picker.SetColor(carColor.Chasis, true);
                break;
            case 1:
                picker.SetColor(carColor.Capo, true);
                break;
            case 2:
                picker.SetColor(carColor.Parachoques, true);
                break;
            case 3:
                picker.SetColor(carColor.TuboDeEscape, true);
                break;
            case 4:
                picker.SetColor(carColor.Cristal, true);
                break;
            case 5:
                picker.SetColor(carColor.Ruedas, true);
                break;
        }
    }

    private void OnDestroy()
    {
        if (picker != null)
            picker.OnChangeColor = null;
    }

    public void OnChangeColor(PalettePicker picker)
    {
        switch (dropdown.value)
        {
            case 0:
                carColor.Chasis = picker.color;
                break;
            case 1:
                carColor.Capo = picker.color;
                break;
            case 2:
                carColor.Parachoques = picker.color;
                break;
            case 3:
                carColor.TuboDeEscape = picker.color;
                break;
            case 4:
                carColor.Cristal = picker.color;
                break;
            case 5:
                carColor.Ruedas = picker.color;
                break;
        }

        if (OnColorChange != null)
            OnColorChange(this);
    }
}
