/*
 * Check box for choosing an upgrade scroll type, with SelectionView kept in step with the selected
 * state through the IsSelect setter.
 */
using Common;
using UnityEngine;
using System;

public class UpgradeScrollCheckBox: MonoBehaviourExt
{
    public GameObject SelectionView;
    public ScroolType Type = ScroolType.None;

    private bool isSelect = false;
    
    public enum ScroolType
    {
        None,
        Scroll1,
        Scroll2
    }

    public bool IsSelect
    {
        get
        {
            return isSelect;
        }
        private set
        {
            isSelect = value;
            SelectionView.SetActive(isSelect);
        }
    }

    public void Select()
    {
        // Selected is raised before the state changes, so listeners still see the old IsSelect
        // value. ResetSelection raises no event.
        OnSelected();
        IsSelect = true;
    }

    public void ResetSelection()
    {
        IsSelect = false;
    }

    public event EventHandler<EventArgs> Selected;

    protected virtual void OnSelected()
    {
        var handler = Selected;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }
}
