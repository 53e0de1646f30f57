/*
 * Drives the data-policy dialogs, which are the child objects of one canvas. Awake records each
 * Text's original string as its phrase key and wires every named button to a handler. ShowDialog
 * hides whatever was showing, turns on the child named after the DialogType, and translates its
 * texts. A DialogQueue from BuildQueue lets a caller chain dialogs, which Dequeue shows one at a
 * time. Handlers mostly raise events with the player's answer and leave the next step to the
 * listener. Some handlers also close or advance the dialog themselves.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using BrataRen.Framework.Services.DataPolicy.Localization;

namespace BrataRen.Framework.Services.DataPolicy.UI
{
	/// <summary>
	/// Sits on the GDPRCanvas prefab: one child per DialogType, whose Texts hold Phrase keys that are
	/// translated each time the dialog shows. Queued dialogs (Notice, Consent) are shown one by one;
	/// every dialog's answer or close moves to the next, and an empty queue raises OnQueueCompleted.
	/// </summary>
	public class GDPRDialogController : MonoBehaviour
	{
		/// <summary>
		/// Each name must match a child object's name, because ShowDialog looks the view up by
		/// type.ToString().
		/// </summary>
		public enum DialogType { Notice, Consent, PrivacySettings, ShowMyData, DeleteMyData, DeleteMyDataConfirmation, DeletedData, Confirmation, Success, Error }

		/// <summary>
		/// {0} of Notice_BodyForExistingPlayers.
		/// </summary>
		public const string GameName = "Block Puzzle";

		internal class Entry
		{
			public DialogType Type;
			public Dictionary<DialogOptions, object> Options;
			public Action OnClosed;
		}

		/// <summary>
		/// Pending dialogs in the order they will be shown; only Dequeue and
		/// PromoteCurrentIntoQueue take from or add to its list.
		/// </summary>
		public class DialogQueue
		{
			internal readonly List<Entry> entries = new List<Entry> ();

			public void Add (DialogType type, Dictionary<DialogOptions, object> options, Action onClosed)
			{
				// A null options map becomes an empty one, so IsSet can look keys up without a
				// null check.
				entries.Add (new Entry { Type = type, Options = options ?? new Dictionary<DialogOptions, object> (), OnClosed = onClosed });
			}
		}

		public event Action OnQueueCompleted, OnShowMyDataRequest, OnDeletedDataResult;
		public event Action<bool> OnTermOfServiceResult, OnConsentResult, OnDeleteDataRequest, OnDeleteDataConfirmedRequest;
		public event Action<string> OnShowMyData, OnRequestCode, OnRequestNewCode;
		public event Action<string, string> OnConfirmation;
		public event Action<bool, ConsentStatus> OnConsentResultWithImmediateSync;
		/// <summary>
		/// The DialogType argument names the dialog that made the request, such as PrivacySettings
		/// for its buttons.
		/// </summary>
		public event Action<DialogType> OnShow, OnPrivacyPolicyOpenRequest, OnTermsOfServiceOpenRequest, OnGramPrivacyPolicyOpenRequest;
		public event Action<DialogType, bool> OnHide;

		private const string EmailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

		/// <summary>
		/// The key each Text held before any translation, so a dialog shown again is translated
		/// from its key and not from the last translated string.
		/// </summary>
		private readonly Dictionary<Text, string> phrases = new Dictionary<Text, string> ();
		private DialogQueue queue = new DialogQueue ();
		private Entry current;
		private string email;
		/// <summary>
		/// consentShown says whether the consent row is visible on PrivacySettings; consentOn is
		/// the toggle's current state.
		/// </summary>
		private bool consentShown, consentOn;
		/// <summary>
		/// The consent status the PrivacySettings dialog opened with; the OK button compares the
		/// toggle against it.
		/// </summary>
		private ConsentStatus shownConsent;

		public DialogType? CurrentDialogType {
			// Null while no dialog is showing.
			get { return current == null ? (DialogType?)null : current.Type; }
		}

		void Awake ()
		{
			// Passing true includes inactive children, so the texts of hidden dialogs are recorded
			// too.
			foreach (var text in gameObject.GetComponentsInChildren<Text> (true))
			{
				phrases[text] = text.text;
				text.onLinkClicked.AddListener (OnLink);
			}
			// Accepting advances the queue; a Notice has no other way to close.
			On ("NoticeAcceptButton", () => { OnTermOfServiceResult?.Invoke (true); Dequeue (); });
			On ("ConsentAcceptButton", () => { OnConsentResult?.Invoke (true); Dequeue (); });
			On ("ConsentDenyButton", () => { OnConsentResult?.Invoke (false); Dequeue (); });
			On ("PrivacyTosButton", () => OnTermsOfServiceOpenRequest?.Invoke (DialogType.PrivacySettings));
			On ("PrivacyPolicyButton", () => OnPrivacyPolicyOpenRequest?.Invoke (DialogType.PrivacySettings));
			On ("PrivacyConsentToggle", () => SetConsent (!consentOn));
			// Consent is reported only if its row was visible. The first argument says whether the
			// toggle changed: opened ACCEPT and switched off gives (true, DENY), and left on gives
			// (false, ACCEPT).
			On ("PrivacyOkButton", () => {
				if (consentShown)
				{
					OnConsentResultWithImmediateSync?.Invoke (consentOn != (shownConsent == ConsentStatus.ACCEPT), consentOn ? ConsentStatus.ACCEPT : ConsentStatus.DENY);
				}
				Close ();
			});
			On ("ShowMyDataButton", () => OnShowMyDataRequest?.Invoke ());
			On ("DeleteMyDataButton", () => ShowDialog (DialogType.DeleteMyData));
			On ("EmailSubmitButton", () => SubmitEmail (OnShowMyData, false));
			On ("EnterCodeButton", () => SubmitEmail (OnRequestCode, true));
			On ("CodeSubmitButton", () => {
				string code = Field ("CodeInput").text;
				// The hint shows only when the code is empty; a non-empty code is passed on with
				// the email stored when Confirmation opened.
				Find ("CodeMessage").SetActive (string.IsNullOrEmpty (code));
				if (!string.IsNullOrEmpty (code))
				{
					OnConfirmation?.Invoke (email, code);
				}
			});
			On ("RequestNewCodeButton", () => OnRequestNewCode?.Invoke (email));
			// The Yes buttons only raise the request and leave the dialog open; the listener
			// decides what to show next. The Cancel buttons also close.
			On ("DeleteYesButton", () => OnDeleteDataRequest?.Invoke (true));
			On ("DeleteCancelButton", () => { OnDeleteDataRequest?.Invoke (false); Close (); });
			On ("DeleteConfirmYesButton", () => OnDeleteDataConfirmedRequest?.Invoke (true));
			On ("DeleteConfirmCancelButton", () => { OnDeleteDataConfirmedRequest?.Invoke (false); Close (); });
			On ("DeletedOkButton", () => OnDeletedDataResult?.Invoke ());
			foreach (var name in new[] { "ShowMyDataCloseButton", "ConfirmationCloseButton", "SuccessOkButton", "ErrorOkButton" })
			{
				On (name, Close);
			}
		}

		/// <summary>
		/// Starts a new queue of dialogs; Dequeue shows them.
		/// </summary>
		public DialogQueue BuildQueue ()
		{
			// Replaces the queue, so entries still waiting in the previous one are dropped.
			queue = new DialogQueue ();
			return queue;
		}

		public void Dequeue ()
		{
			// With nothing left, the current dialog is hidden as not closed by the player, and the
			// run ends.
			if (queue.entries.Count == 0)
			{
				Hide (false);
				OnQueueCompleted?.Invoke ();
				return;
			}
			Entry next = queue.entries[0];
			queue.entries.RemoveAt (0);
			ShowDialog (next.Type, next.Options, next.OnClosed);
		}

		/// <summary>
		/// Puts the shown dialog back at the head of the queue, so it returns after the next one closes.
		/// </summary>
		public void PromoteCurrentIntoQueue ()
		{
			// The dialog showing now goes to the front of the queue.
			queue.entries.Insert (0, current);
		}

		public void ShowDialog (DialogType type, Dictionary<DialogOptions, object> options = null, Action onClosed = null)
		{
			// Hiding first fires OnHide and the OnClosed of the previous dialog before its state
			// is replaced.
			Hide (false);
			HideLoading ();
			current = new Entry { Type = type, Options = options ?? new Dictionary<DialogOptions, object> (), OnClosed = onClosed };
			GameObject view = transform.Find (type.ToString ()).gameObject;
			// A connection error switches every key to its "Connection_" variant: "Error_Title" is
			// looked up as "Connection_Error_Title". An unknown key is shown as the key itself.
			string prefix = IsSet (DialogOptions.CONNECTION_ERROR) ? "Connection_" : "";
			foreach (var text in view.GetComponentsInChildren<Text> (true))
			{
				// Texts whose recorded key is empty, such as input contents, are left as they are.
				if (phrases[text] != "")
				{
					text.text = Translate (prefix + phrases[text]);
				}
			}
			switch (type)
			{
			case DialogType.Notice:
				if (IsSet (DialogOptions.EXISTING_PLAYER_FIRST_TIME_AFTER_ZYNGA))
				{
					// The Notice body is overwritten after the generic pass so that {0} becomes
					// GameName.
					Find ("NoticeBody").GetComponent<Text> ().text = string.Format (Translate (Phrase.Notice_BodyForExistingPlayers), GameName);
				}
				break;
			case DialogType.PrivacySettings:
				consentShown = !IsSet (DialogOptions.SKIP_CONSENT);
				// PrivacySettings requires CONSENT_STATUS in its options; without it this lookup
				// throws.
				shownConsent = (ConsentStatus)current.Options[DialogOptions.CONSENT_STATUS];
				Find ("PrivacyConsent").SetActive (consentShown);
				SetConsent (shownConsent == ConsentStatus.ACCEPT);
				break;
			case DialogType.ShowMyData:
				Find ("EmailMessage").SetActive (IsSet (DialogOptions.SHOW_ENTER_EMAIL_ERROR));
				break;
			case DialogType.Confirmation:
				// The email is kept for the code submit and new-code buttons.
				email = current.Options[DialogOptions.CONFIRMATION_EMAIL] as string;
				Find ("ConfirmationEmail").GetComponent<Text> ().text = email;
				Field ("CodeInput").text = "";
				Find ("CodeMessage").SetActive (false);
				break;
			}
			view.SetActive (true);
			OnShow?.Invoke (type);
		}

		public void ShowLoading ()
		{
			Find ("Loading").SetActive (true);
		}

		public void HideLoading ()
		{
			Find ("Loading").SetActive (false);
		}

		private void Hide (bool closeAction)
		{
			if (current == null)
			{
				return;
			}
			Entry hidden = current;
			// current is cleared before the callbacks run, so a callback that shows another dialog
			// finds nothing left to hide.
			current = null;
			transform.Find (hidden.Type.ToString ()).gameObject.SetActive (false);
			OnHide?.Invoke (hidden.Type, closeAction);
			hidden.OnClosed?.Invoke ();
		}

		private void Close ()
		{
			Hide (true);
			// Closing also advances the queue, so dialogs shown outside a queue end with
			// OnQueueCompleted once the queue is empty.
			Dequeue ();
		}

		private void SubmitEmail (Action<string> handler, bool emptyAsStored)
		{
			string text = Field ("EmailInput").text;
			// For the enter-code path an empty field is passed on as null without validation or
			// error message.
			if (emptyAsStored && string.IsNullOrEmpty (text))
			{
				handler?.Invoke (null);
				return;
			}
			bool valid = Regex.IsMatch (text ?? "", EmailPattern);
			Find ("EmailMessage").SetActive (!valid);
			if (valid)
			{
				handler?.Invoke (text);
			}
		}

		private void SetConsent (bool on)
		{
			consentOn = on;
			Find ("PrivacyConsentToggle").GetComponent<Text> ().text = Translate (on ? Phrase.Consent_On : Phrase.Consent_Off);
		}

		private void OnLink (string id)
		{
			if (id == "tosLink")
			{
				OnTermsOfServiceOpenRequest?.Invoke (current.Type);
			}
			else if (id == "privacyPolicyLink")
			{
				OnPrivacyPolicyOpenRequest?.Invoke (current.Type);
			}
		}

		private bool IsSet (DialogOptions option)
		{
			object value;
			// Only a boxed bool true counts; the string "true" or the number 1 does not.
			return current.Options.TryGetValue (option, out value) && true.Equals (value);
		}

		private static string Translate (string phrase)
		{
			return Translator.Instance.Translate (phrase);
		}

		private void On (string name, Action action)
		{
			// A name with no child here makes Find throw.
			Find (name).GetComponent<Button> ().onClick.AddListener (() => action ());
		}

		private InputField Field (string name)
		{
			return Find (name).GetComponent<InputField> ();
		}

		private GameObject Find (string name)
		{
			return Find (transform, name).gameObject;
		}

		/// <summary>
		/// Depth-first search in child order that returns the first match at any depth, or null if
		/// none is found.
		/// </summary>
		private static Transform Find (Transform parent, string name)
		{
			foreach (Transform child in parent)
			{
				Transform found = child.name == name ? child : Find (child, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
