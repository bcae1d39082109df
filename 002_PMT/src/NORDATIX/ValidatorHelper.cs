/*
 * Helpers that run a validator on GUI input and report failures. Each one can show a message box
 * when validation fails. The richer overloads can also show or hide an error border and tooltip on
 * a control that implements IErrorBorderAndMessage. The overloads that take previousErrorMsg add
 * their message to it, so a caller can chain several checks into one text. One NoStorageValidator,
 * created in the static constructor, serves the overload that takes no validator.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using RALVEVIK;

namespace NORDATIX
{
	public static class ValidatorHelper
	{
		static RALVEVIK.NoStorageValidator _noStoreValidator;

		static ValidatorHelper()
		{
			_noStoreValidator = new NoStorageValidator();
		}

		// for normal (e.g. Groups) usage
		internal static VALIDSTATUS ValidateInput(IValidatorMultiplexer validator, string text, VALIDATIONCMDS validateType, bool showPrompts = false, Control guiControl = null, bool showTooltip = false)
		{
			string errorMessage = "";

			VALIDSTATUS status = validator.InputData(text, validateType, out errorMessage);

			if (showPrompts && status != VALIDSTATUS.NO_ERROR)
			{
				MessageBox.Show(errorMessage, "Invalid Inputs");
			}

			if (showTooltip)
			{
				if (guiControl is IErrorBorderAndMessage conWithErrorTool)
				{
					// PARTIAL_ENTRY hides the border just as success does, yet it still triggers
					// the message box above because it is not NO_ERROR.
					if (status == VALIDSTATUS.NO_ERROR || status == VALIDSTATUS.PARTIAL_ENTRY)
					{
						conWithErrorTool.ErrorBorderVisilibity = Visibility.Collapsed;
						conWithErrorTool.ClearToolTip();
					}
					else
					{
						conWithErrorTool.ErrorBorderVisilibity = Visibility.Visible;
						conWithErrorTool.SetErrorMessageOnToolTip(errorMessage);
					}
				}
			}

			return status;
		}

		// for normal (e.g. Groups) usage
		internal static VALIDSTATUS ValidateInput(IValidatorMultiplexer validator, string text, VALIDATIONCMDS validateType, string previousErrorMsg, out string errorMessage, bool showPrompts = false, Control guiControl = null, bool showTooltip = false)
		{
			errorMessage = "";

			VALIDSTATUS status = validator.InputData(text, validateType, out errorMessage);

			if (status != VALIDSTATUS.NO_ERROR)
			{
				// Example: a previous "A" and a new "B" give "A", a newline, then "B"; an empty
				// previous message leaves a leading newline. The tooltip below then shows this
				// combined text.
				errorMessage = previousErrorMsg + Environment.NewLine + errorMessage;

				if (showPrompts)
				{
					MessageBox.Show(errorMessage, "Invalid Inputs");
				}
			}
			else
			{
				errorMessage = previousErrorMsg;
			}

			if (showTooltip)
			{
				if (guiControl is IErrorBorderAndMessage conWithErrorTool)
				{
					if (status == VALIDSTATUS.NO_ERROR || status == VALIDSTATUS.PARTIAL_ENTRY)
					{
						conWithErrorTool.ErrorBorderVisilibity = Visibility.Collapsed;
						conWithErrorTool.ClearToolTip();
					}
					else
					{
						conWithErrorTool.ErrorBorderVisilibity = Visibility.Visible;
						conWithErrorTool.SetErrorMessageOnToolTip(errorMessage);
					}
				}
			}

			return status;
		}

		// for internal use where no special validator persistence is needed
		internal static VALIDSTATUS ValidateInput(string text, VALIDATIONCMDS validateType, bool showPrompts = false)
		{

			string errorMessage = "";
			VALIDSTATUS status = _noStoreValidator.InputData(text, validateType, out errorMessage);

			if (status != RALVEVIK.VALIDSTATUS.NO_ERROR && showPrompts)
			{
				MessageBox.Show(errorMessage, "Invalid Inputs");

			}

			return status;

		}

		internal static bool ValidateGroup(IGuiInputsValidator validator, string previousErrorMsg, out string errorMessage, bool showPrompts = false)
		{
			errorMessage = "";
			bool rtnValue = validator.ValidateInputs(out errorMessage, false);

			if (!rtnValue)
			{
				errorMessage = previousErrorMsg + Environment.NewLine + errorMessage;

				if (showPrompts)
				{
					MessageBox.Show(errorMessage, "Invalid Inputs");

					return rtnValue;
				}
			}
			else
			{
				errorMessage = previousErrorMsg;
			}

			return rtnValue;

		}

		/// <summary>
		/// Reduces the validator's result to NO_ERROR or BAD_INPUTS and drops its message.
		/// </summary>
		internal static VALIDSTATUS GuiValidateAll(IGuiInputsValidator validator)
		{
			string errorMsg;
			if (validator.ValidateInputs(out errorMsg, false))
			{
				return VALIDSTATUS.NO_ERROR;
			}
			return VALIDSTATUS.BAD_INPUTS;
		}

	}
}
