/*
 * Displays one questionnaire question and reports whether, and with what text, it was answered.
 * Show stores the question, fills the number, condition and description labels, and initialises
 * the text field for TEXT questions or the select field otherwise, deactivating the other field.
 * Until Show has run, isAnswered is false and RecordAnswer is empty.
 */
namespace UserEnquete {
using UnityEngine;

public class UserEnqueteAnswerPage : MonoBehaviour {
	[SerializeField] private UILabel qNoLabel;
	[SerializeField] private UILabel qConditionLabel;
	[SerializeField] private UILabel qDescLabel;
	[SerializeField] private UserEnqueteAnswerTextField textField;
	[SerializeField] private UserEnqueteAnswerSelectField selectField;
	QuestionData data;

	/// <summary>
	/// Both SELECT and CHECK questions read the select field, since only TEXT uses the text field.
	/// </summary>
	internal bool isAnswered {
		get {
			if (this.data == null) return false;

			if (this.data.enqueteType == EnqueteType.TEXT) {
				return this.textField.isAnswered;
			} else {
				return this.selectField.isAnswered;
			}
		}
	}

	internal void Show (QuestionData data, int lastNo) {
		this.data = data;
		this.gameObject.SetActive (true);

		// For question_no 3 and lastNo 10 this yields "Q.3/10".
		this.qNoLabel.text = string.Format ("Q.{0}/{1}", data.question_no, lastNo);
		this.qDescLabel.text = data.question;

		switch (data.enqueteType) {
		case EnqueteType.TEXT:
			this.qConditionLabel.text = data.isRequired ? Localization.Get ("UENQ_MUST") : string.Empty;
			this.textField.Init(data);
			this.selectField.gameObject.SetActive (false);
			break;
		case EnqueteType.SELECT:
			this.qConditionLabel.text = data.isRequired ? Localization.Get ("UENQ_MUST") : string.Empty;
			this.selectField.Init(data);
			this.textField.gameObject.SetActive (false);
			break;
		// Multi-choice questions always get a condition label, even when optional.
		case EnqueteType.CHECK:
			this.qConditionLabel.text = data.isRequired ? Localization.Get ("UENQ_MUST_MULTI") : Localization.Get ("UENQ_MULTI");
			this.selectField.Init(data);
			this.textField.gameObject.SetActive (false);
			break;
		default:
			break;
		}
	}

	internal void Hide () {
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Only TEXT questions record text here; select and check types return an empty string.
	/// </summary>
	internal string RecordAnswer () {
		if (this.data == null) return string.Empty;
		if (this.data.enqueteType == EnqueteType.TEXT) {
			return this.textField.Record();
		}
		return string.Empty;
	}
}
}
