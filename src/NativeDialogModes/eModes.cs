/*
 * WEBVIEW_DIALOG_MODE takes the implicit value 0 and FAST_APP_SWITCH_SHARE_DIALOG takes 1.
 */
namespace NativeDialogModes
{
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE,
		FAST_APP_SWITCH_SHARE_DIALOG
	}
}
