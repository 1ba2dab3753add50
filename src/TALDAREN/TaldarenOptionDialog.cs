namespace TALDAREN
{
	/// <summary>
	/// The option menu as a dialog; its language list reports to TaldarenOptionManager.OnLanguageChange.
	/// </summary>
	public class TaldarenOptionDialog : DialogManager.DialogBase
	{
		public TaldarenOptionDialog()
			: base("Common/TaldarenOptionDialogContainer", new[] {
					"CloseButton"
				})
		{
			UIPopupList popup = Utility.GetComponentDeep<UIPopupList>(dialogGameObject, "LanguagePopupList");
			if (popup != null)
			{
				popup.value = LocalizeManager.language;
				EventDelegate.Set(popup.onChange, SingletonMonoBehaviour<TaldarenOptionManager>.instance.OnLanguageChange);
			}
		}
	}
}
