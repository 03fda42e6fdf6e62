/*
 * Moves focus through the child input fields with Tab, and backwards with Shift+Tab, stopping at
 * the first and last field instead of wrapping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputFieldControl : MonoBehaviour
{
    List<InputField> listInput = new List<InputField>();
    int currentfield = -1;
    void Start()
    {
        currentfield = -1;
        // Tab order is the order GetComponentsInChildren returns the fields.
        foreach (var item in GetComponentsInChildren<InputField>())
        {
            listInput.Add(item);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Tab))
        {
            // Focus is re-read on each press, so clicks between presses count; with nothing
            // focused this is -1, so Tab selects field 0.
            currentfield = CheckCurInput();
            var isShiftTap = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            NextField(isShiftTap? -1: 1);
            if (currentfield >= 0 && currentfield < listInput.Count)
            {
                listInput[currentfield].Select();
            }
        }
    }

    private int CheckCurInput()
    {
        int count = -1;
        foreach (var item in listInput)
        {
            count++;
            if(item.isFocused)
            {
                return count;
            }
        }    
        return -1;
    }
    /// <summary>
    /// Out-of-range moves step back: with three fields, Tab from index 2 stays on 2, and Shift+Tab
    /// with nothing focused leaves -1, so nothing is selected.
    /// </summary>
    private void NextField(int value)
    {
        var nextField = currentfield + value;
        if(nextField >= listInput.Count || nextField < 0)
        {
            currentfield = nextField -value;
            return;
        }
        currentfield = nextField;

    }
}
