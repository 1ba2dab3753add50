namespace TALDAREN
{
	/// <summary>
	/// A UIButton that also tells whether it is held down, for long presses.
	/// </summary>
	public class ExUIButton : UIButton
	{
		public bool isButtonPressed { get; private set; }

		protected override void OnPress(bool isPressed)
		{
			base.OnPress(isPressed);
			isButtonPressed = isPressed;
		}
	}
}
