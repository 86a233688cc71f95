/*
 * On button click, shows the selected indices of both dropdowns, or shows an error when the
 * placeholder dropdown's value is below zero.
 */
using TMPro;
using UnityEngine;

public class DropdownSample : MonoBehaviour {
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick() {
        text.text = dropdownWithPlaceholder.value > -1 ?
            $"Selected values:\n{dropdownWithoutPlaceholder.value} - {dropdownWithPlaceholder.value}" :
            "Error: Please make a selection";
    }
}
