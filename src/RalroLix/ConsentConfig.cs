/*
 * Holds one consent agreement as a ScriptableObject asset: its id, plus the header, body, hint,
 * accept and decline texts and the privacy link that ConsentPanel shows.
 */
using UnityEngine;

namespace RalroLix
{
	[CreateAssetMenu (menuName = "RalroLix/Consent config")]
	public sealed class ConsentConfig : ScriptableObject
	{
		/// <summary>
		/// Prefix of the PlayerPrefs key Consent stores under; it must equal the id services query,
		/// such as AppodealConsentId. Assets are found only in the Resources folder "Consent".
		/// </summary>
		[SerializeField] private string _id;
		[SerializeField] private string _agreementHeaderText;
		[SerializeField] private string _hintText;
		[SerializeField] private string _acceptText;
		[SerializeField] private string _declineText;
		[SerializeField] private string _privacyURL;
		[SerializeField] private string _privacyLinkText;

		[SerializeField] private TextAsset _agreementTextAsset;

		public string Id { get { return _id; } }
		public string AgreementHeaderText { get { return _agreementHeaderText; } }
		public TextAsset AgreementTextAsset { get { return _agreementTextAsset; } }
		public string HintText { get { return _hintText; } }
		public string AcceptText { get { return _acceptText; } }
		public string DeclineText { get { return _declineText; } }
		public string PrivacyLinkText { get { return _privacyLinkText; } }
		public string PrivacyURL { get { return _privacyURL; } }
	}
}
