using UnityEngine;
using TMPro;

/// <summary>
/// This example shows how to completely re-populate the dropdown list with new items.
/// </summary>
namespace TMPro.Examples
{
    public class DropdownSample : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI text;
        [SerializeField]
        private TMP_Dropdown dropdownWithoutPlaceholder;
        [SerializeField]
        private TMP_Dropdown dropdownWithPlaceholder;

        public void OnButtonClick()
        {
            text.text = dropdownWithPlaceholder.value <= -1 ? "Error: Please make a selection" : "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value;
        }
    }
}
