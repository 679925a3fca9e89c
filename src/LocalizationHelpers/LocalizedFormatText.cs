/*
 * LocalizedText variant that passes the localized string through string.Format. Normally the
 * string fills {0} of _format: with format "{0} {1}", args ["5"] and value "Wood", the result is
 * "Wood 5". With _useKeyAsFormat, the localized string is itself the format for _textArgs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LocalizationHelpers{
	public class LocalizedFormatText : LocalizedText
	{
		#region FIELDS
		[SerializeField]
		private bool _useKeyAsFormat = false;
		[SerializeField]
		private string _format = "{0} {1}";
		[SerializeField]
		private string[] _textArgs = new string[]{};
		#endregion

		#region UNITY_METHODS
		private void Awake()
		{
			if (!_useKeyAsFormat)
			{
				var args = new List<string>(_textArgs);
				args.Insert(0, string.Empty);
				_textArgs = args.ToArray();
			}
		}
		#endregion
		protected override void SetText(string text)
		{
			var textFormat = _format;
			if (_useKeyAsFormat)
			{
				textFormat = text;
			}
			else
			{
				_textArgs[0] = text;
			}
			base.SetText(string.Format(textFormat, _textArgs));
		}
	}
}
