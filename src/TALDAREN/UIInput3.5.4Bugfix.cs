/*
 * Adjusts NGUI UIInput text entry. TaldarenUIInputImeHelper attaches to a UIInput's onSubmit and
 * onChange through Setup. A newline typed into the field is treated as a submit. On platforms
 * without a touch keyboard, the helper emulates the character limit while no IME composition is
 * pending. On submit or when the field loses focus, it strips disallowed characters and truncates
 * the text. beforeValue holds the last accepted text so that a rejected edit can be rolled back,
 * and submitAction receives the final value. Two UIInput subclasses provide a static keyboard
 * accessor: one returns null, the other returns NGUI's shared keyboard.
 */
using UnityEngine;
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TALDAREN;
using Worker;

namespace TALDAREN
{
	public class UIInput3_5_4BugfixHelper : MonoBehaviour
	{
	}

	public class UIInputCustom : UIInput
	{
		/// <summary>
		/// Always returns null; OnChange checks for null before using it.
		/// </summary>
		public static TouchScreenKeyboard touchScreenKeyboard_
		{
			get
			{
				return null;
			}
		}
	}

	public class TaldarenUIInputImeHelper : MonoBehaviour
	{
		/// <summary>
		/// Set only by Setup with a non-null input; until then Update and OnChange do nothing.
		/// </summary>
		private UIInput uiInput;

		/// <summary>
		/// Compared with string Length, so it counts UTF-16 chars; Setup overwrites the default of
		/// 10.
		/// </summary>
		public int characterLimit = 10;
		public bool enterOnSubmit = true;

		/// <summary>
		/// The selection state seen last frame. OnSubmit resets it together with isSelected, so the
		/// deselect that OnSubmit causes does not trigger a second submit.
		/// </summary>
		private bool beforeIsSelected = false;

		/// <summary>
		/// The last value accepted by OnChange; a rejected edit is rolled back to it.
		/// </summary>
		private string beforeValue;

		public bool disableNewline = false;

		[HideInInspector]
		public System.Action<string> submitAction;

		void Update()
		{
			// A change from selected to unselected runs OnSubmit, so leaving the field commits the
			// text just like Enter.
			if (uiInput != null && uiInput.isSelected != beforeIsSelected)
			{
				if (uiInput.isSelected == false)
				{
					OnSubmit();
				}
				beforeIsSelected = uiInput.isSelected;
			}
		}

		public void Setup(UIInput uiInput, int characterLimit)
		{
			this.characterLimit = characterLimit;
			if (!string.IsNullOrEmpty(beforeValue)) beforeValue.Remove(0);
			if (uiInput != null)
			{
				this.uiInput = uiInput;

				// Removing before adding keeps a single registration when Setup is called again on
				// the same input.
				EventDelegate.Remove(uiInput.onSubmit, OnSubmit);
				EventDelegate.Add(uiInput.onSubmit, OnSubmit);

				EventDelegate.Remove(uiInput.onChange, OnChange);
				EventDelegate.Add(uiInput.onChange, OnChange);
			}
		}

		public void OnChange()
		{
			if (uiInput != null)
			{
				// Captured before value is reassigned, because the correction below needs the
				// original position.
				int cursorPosition = uiInput.cursorPosition;

				bool needFix = false;

				// A CR or LF in the value means Enter was pressed. The field reverts to the text
				// before the newline and then submits.
				if (enterOnSubmit && uiInput.value.IndexOfAny(new char[] { '\n', '\r' }) >= 0)
				{
					needFix = true;
					uiInput.value = beforeValue;

					if (UnityEngine.TouchScreenKeyboard.isSupported && UIInputCustom.touchScreenKeyboard_ != null)
					{
						// エンターキー入力時に標準キーボードを閉じます.
						UIInputCustom.touchScreenKeyboard_.active = false;
					}

					OnSubmit();
				}
				else
				{
					// The length is enforced here only without touch keyboard support and only
					// when the IME composition string is empty, so text still being composed is
					// not cut.
					if (!UnityEngine.TouchScreenKeyboard.isSupported && uiInput.value.Length > characterLimit && string.IsNullOrEmpty(Input.compositionString))
					{
						// ここはNGUIの文字数制限機能エミュレーション： 決定時とPCの場合のみ、NGUIがclipping として値を切っている
						if (!string.IsNullOrEmpty(beforeValue))
						{
							// Example: with a limit of 10 and a 10-char beforeValue, typing an
							// 11th char restores the 10-char text and moves the cursor back by
							// one.
							uiInput.value = beforeValue;
							cursorPosition--;
						}
						else
						{
							// With no earlier value, such as a paste into an empty field, the
							// first characterLimit chars are kept.
							uiInput.value = uiInput.value.Substring(0, characterLimit);
						}
						needFix = true;	// ここでは、単に NGUIの clipping 切りを復活させただけ、改行などは実行しない
					}
					// Also runs after a rollback, so beforeValue always matches the field's
					// current text.
					beforeValue = uiInput.value;
				}

				if (needFix)
				{
					// カーソルの位置がずれるのを補正.
					int length = uiInput.value.Length;
					// Clamps the cursor to the new length; for example, cursor 12 on a 10-char
					// value becomes 10.
					int pos = cursorPosition <= length ? cursorPosition : length;
					uiInput.selectionEnd = uiInput.selectionStart = pos;
				}
			}
		}

		public void OnSubmit()
		{
			if (uiInput != null)
			{
				if (disableNewline)
				{
					uiInput.value = Regex.Replace(uiInput.value, "[\n\r]", m => string.Empty);
				}

				// Filtering comes before the length cap, so rejected characters don't use up the
				// limit. Example: 12 chars with 2 rejected leaves 10, and nothing is cut.
				uiInput.value = CustomTrim(uiInput.value);
				if (uiInput.value.Length > characterLimit)
				{
					uiInput.value = uiInput.value.Substring(0, characterLimit);
				}

				// デフォルトの名無し、もしくは入力された文字列で調整.
				uiInput.isSelected = false;
				// Kept in step with isSelected so that Update sees no change and does not submit
				// again.
				beforeIsSelected = false;
			}

			if (submitAction != null)
			{
				// Receives the filtered and truncated text.
				submitAction(uiInput.value);
			}
		}

		/// <summary>
		/// Keeps a text element only if every char in it has a UnicodeCategory listed in the master
		/// data's permitted categories and no char has the code 12336. Each element is kept or
		/// dropped as a whole.
		/// </summary>
		static string CustomTrim(string input)
		{
			int[] charCategorys = Worker.WorkerMasterData.instance.constants.permit_name_char_categorys;

			// Splitting by text element keeps a surrogate pair or a base char plus its combining
			// marks together. For example, "A" followed by U+0301 is one element, and it is
			// dropped entirely if the mark's category is not permitted.
			var stringInfo = new StringInfo(input);

			var result = new System.Text.StringBuilder();
			var textElementNum = stringInfo.LengthInTextElements;

			for (var i = 0; i < textElementNum; i++)
			{
				var singleCharStr = stringInfo.SubstringByTextElements(i, 1);
				var chars = singleCharStr.ToCharArray();

				var successed = true;

				foreach (var k in chars)
				{
					var unicodeCategory = Char.GetUnicodeCategory(k);

					// カテゴリをチェック.
					if (!charCategorys.Contains((int)unicodeCategory))
					{
						successed = false;
						break;
					}
					// 12336 以下除外
					if (Convert.ToInt32(k) == 12336)
					{
						successed = false;
						break;
					}
				}

				if (successed)
				{
					result.Append(singleCharStr);
				}
			}

			return result.ToString();
		}
	}

	/// <summary>
	/// Being a UIInput subclass gives static access to NGUI's shared mKeyboard field.
	/// </summary>
	public class TaldarenUIInputCustom : UIInput
	{
		public static TouchScreenKeyboard touchScreenKeyboard_
		{
			get
			{
				// エディタ起動時などはfalseでもここを通るのでisSupportedはチェックしていません.
				return UIInput.mKeyboard;
			}
		}
	}
}
