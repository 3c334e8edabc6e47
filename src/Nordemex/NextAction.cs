/*
 * Stores one bool callback with the value to pass it, so a step can be queued and run later by
 * InvokeAction, which does nothing when no callback is set.
 */
using System;

namespace Template.Nordemex
{
    public class NextAction
    {
        public Action<bool> actionBool;
        public bool boolValue;

        public NextAction()
        {}

        public NextAction(Action<bool> action, bool value = true)
        {
            ClearActions();
            actionBool += action;
            boolValue = value;
        }

        public void ClearActions()
        {
            actionBool = null;
        }

        public void InvokeAction()
        {
            if (actionBool != null)
                actionBool(boolValue);
        }
    }
}
