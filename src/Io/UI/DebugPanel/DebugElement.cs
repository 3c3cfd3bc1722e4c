/*
 * Base for debug rows that edit one integer: a subclass supplies Value and can change the
 * PlusValue step, which is 50 by default. This class links an input field and the plus and minus
 * buttons to that value. OnEnable writes Value into the field each time the row is shown; typed
 * numbers set Value, and button presses change Value, then refresh the field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Io.UI.DebugPanel
{
    public abstract class DebugElement : MonoBehaviour
    {
        public InputField input;

        public Button plusButton;
        public Button minusButton;

        /// <summary>
        /// Set before a button press rewrites the field, so the onValueChanged event that the
        /// rewrite raises is ignored instead of writing the same number back.
        /// </summary>
        private bool byButton = false;
        
        protected virtual int PlusValue => 50;
        
        protected abstract int Value { get; set; }

        private void Start()
        {
            input.onValueChanged.AddListener(Call);
           
            plusButton.onClick.AddListener(CallAdd);
            minusButton.onClick.AddListener(CallMinus);
            
            // The button captions show the step, e.g. "+50" and "-50".
            Text plus = plusButton.GetComponentInChildren<Text>();
            if (plus != null)
            {
                plus.text = "+" + PlusValue;
            }

            Text minus = minusButton.GetComponentInChildren<Text>();
            if (minus != null)
            {
                minus.text = "-" + PlusValue;
            }
        }

        /// <summary>
        /// OnEnable runs before Start, so the first fill happens before Call is subscribed and
        /// nothing is written back.
        /// </summary>
        private void OnEnable()
        {      
            input.text = Value.ToString();      
        }

        private void CallAdd()
        {
            Value += PlusValue;
            byButton = true;
            OnEnable();
        }
        
        private void CallMinus()
        {
            Value -= PlusValue;
            byButton = true;
            OnEnable();
        }
        
        private void Call(string text)
        {
            if (byButton)
            {
                byButton = false;
                return;
            }
            
            int typedValue;
            // Text that isn't a whole number, such as "" or "-", leaves Value unchanged.
            if (int.TryParse(text, out typedValue))
            {
                Value = typedValue;
            }
        }
    }
}
