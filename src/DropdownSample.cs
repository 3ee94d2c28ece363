/*
 * On a button click, writes both dropdowns' selected indexes to a text label, or an error when the
 * placeholder dropdown has no selection.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI text = default;
    [SerializeField]
    TMP_Dropdown dropdownWithoutPlaceholder = default;
    [SerializeField]
    TMP_Dropdown dropdownWithPlaceholder = default;

    public void OnButtonClick()
    {
        // Only the placeholder dropdown is checked; indexes 2 and 0 print "Selected values:\n2 -
        // 0".
        text.text =
            dropdownWithPlaceholder.value > -1 ?
                "Selected values:\n" +
                    dropdownWithoutPlaceholder.value +
                    " - " +
                    dropdownWithPlaceholder.value
                :
                "Error: Please make a selection";
    }
}
