/*
 * Drives a three-state switch, on, off or disabled, by activating the object group for the current
 * state, deactivating the other two, and enabling a sibling Button except when disabled. A press
 * toggles between on and off. On and Off do nothing while disabled or when checkTurnOnOff returns
 * false for the requested state, and otherwise report the new state through statusChanged. The
 * switch starts disabled until SetEnabled(true), which always sets it to off.
 */
using System;
using UnityEngine;
using Zenletia.Common;

public class UIOnOff : MonoBehaviour
{
    public GameObject[] objectsDisabled;
    public GameObject[] objectsOn;
    public GameObject[] objectsOff;

    [HideInInspector]
    public Func<bool, bool> checkTurnOnOff;
    public Action<bool> statusChanged;

    private Button button;

    private enum Status
    {
        ON, OFF, DISABLED
    }

    Status onOffStatus = Status.DISABLED;

    public void On()
    {
        if (onOffStatus == Status.DISABLED || checkTurnOnOff != null && checkTurnOnOff(true) == false)
            return;

        onOffStatus = Status.ON;
        SetStatus();

        if (statusChanged != null)
        {
            statusChanged(IsOn);
        }
    }

    public void Off()
    {
        if (onOffStatus == Status.DISABLED || checkTurnOnOff != null && checkTurnOnOff(false) == false)
            return;

        onOffStatus = Status.OFF;
        SetStatus();

        if (statusChanged != null)
        {
            statusChanged(IsOn);
        }
    }

    public void Toggle()
    {
        if (onOffStatus == Status.OFF)
            On();
        else if (onOffStatus == Status.ON)
            Off();
    }

    public void SetEnabled(bool enabled)
    {
        // statusChanged is not called here, even when an on switch is turned off or disabled.
        onOffStatus = enabled ? Status.OFF : Status.DISABLED;
        SetStatus();
    }

    public bool IsOn
    {
        get
        {
            return onOffStatus == Status.ON;
        }
    }

    public bool IsEnabled
    {
        get
        {
            return onOffStatus != Status.DISABLED;
        }
    }

    void OnPress(bool pressed)
    {
        // NGUI sends OnPress on both press and release; only the press toggles.
        if (pressed)
            Toggle();
    }

    private void OnEnable()
    {
        SetStatus();
    }

    private void SetStatus()
    {
        _setActiveObjects(objectsDisabled, onOffStatus == Status.DISABLED);
        _setActiveObjects(objectsOn, onOffStatus == Status.ON);
        _setActiveObjects(objectsOff, onOffStatus == Status.OFF);

        // The Button lookup is cached after the first success.
        if (button == null)
            button = GetComponent<Button>();

        if (button != null)
            button.enable = onOffStatus != Status.DISABLED;
    }

    private void _setActiveObjects(GameObject[] objs, bool active)
    {
        if (objs != null)
        {
            foreach (var o in objs)
            {
                o.SetActive(active);
            }
        }
    }
}
