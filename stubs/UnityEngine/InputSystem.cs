// Stand-in for the Input System package's InputValue and PlayerInput (the package is not available here).
// The host builds an InputValue from a control's value and sends it as the PlayerInput message (OnMove, OnJump …).
using System;

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        readonly object value;

        public InputValue(object value)
        {
            this.value = value;
        }

        public TValue Get<TValue>()
        {
            if (value == null)
            {
                return default;
            }
            if (value is TValue v)
            {
                return v;
            }
            if (value is bool b)
            {
                return (TValue)Convert.ChangeType(b ? 1 : 0, typeof(TValue));
            }
            return (TValue)Convert.ChangeType(value, typeof(TValue));
        }

        // A button counts as pressed from the default press point, 0.5.
        public bool isPressed => value is bool b ? b : value != null && Get<float>() >= 0.5f;
    }

    public class PlayerInput : MonoBehaviour
    {
        public string currentControlScheme = "Keyboard";
    }
}
