using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenraNo.InputControls
{
    /// <summary>
    /// Class representing a specific text box just accepting integers as input.
    /// </summary>
    public class SiCIntOnlyTextBox : TextBox
    {
        public SiCIntOnlyTextBox()
            : base()
        {
            InputScope scope = new InputScope();
            InputScopeName name = new InputScopeName(InputScopeNameValue.Digits);
            scope.Names.Add(name);
            this.InputScope = scope;
            DataObject.AddPastingHandler(this, new DataObjectPastingEventHandler(checkPastedInput));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Disable space
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handle input is called to filter the characters entered by a user.
        /// This function is called for any InputLanguageChanged events, KeyboardInput events, but excluding invisible characters like backspace, escape, and symbol key letters.
        /// </summary>
        /// <param name="e">Arguments of the event being raised</param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            HandleTextInput(e);
        }


        /// <summary>
        /// Additional Handle input routtine
        /// </summary>
        /// <param name="e">Additional Handle input routtine</param>
        protected virtual void HandleTextInput(TextCompositionEventArgs e)
        {
            if (!validateInputText(e.Text))
            {
                //The text change is not allowed
                e.Handled = true;
            }
        }

        /// <summary>
        /// Check the content when paste the string into the textbox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void checkPastedInput(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = e.DataObject.GetData(typeof(String)).ToString();
                if (MaxLength > 0 && text.Length > MaxLength)
                {
                    // cancel paste command
                    e.CancelCommand();
                    return;
                }
                foreach (char input in text)
                {
                    if (!validateInputText(input.ToString()))
                    {
                        // cancel paste command
                        e.CancelCommand();
                        return;
                    }
                }
            }
            else
            {
                // cancel paste command
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Validates the text. Just allows integers as input
        /// </summary>
        /// <param name="inputText">the input text</param>
        /// <returns>true in case the the text contains only integers</returns>
        protected virtual bool validateInputText(String inputText)
        {
            int val = 0;
			return Int32.TryParse(inputText, out val);
        }
    }
}
