/*
 * Shows one ConsentConfig in two stages. Stage 1 holds the agreement text and the agree and
 * decline buttons. Stage 2 holds the accept or decline message and a close button. Init resets the
 * panel for each config. Pressing close calls Consent.Agree or Consent.Decline, which notifies
 * subscribers such as ConsentInitializer. Agreement texts over 1000 characters are split into
 * pages, each in its own cloned Text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace RalroLix
{
	public class ConsentPanel : MonoBehaviour
	{
		[SerializeField] private Text _headerText;
		[SerializeField] private Text _agreementText;
		[SerializeField] private Text _hintText;
		[SerializeField] private Text _finalText;

		[SerializeField] private Button _agreeButton;
		[SerializeField] private Button _disagreeButton;
		[SerializeField] private Button _closeButton;

		[SerializeField] private Text _privacyLinkText;
		[SerializeField] private Button _privacyLinkButton;

		[SerializeField] private GameObject _stage1;
		[SerializeField] private GameObject _stage2;

		/// <summary>
		/// Clones made for extra pages; destroyed on the next Init.
		/// </summary>
		private List<Text> _additionalTexts = new List<Text>();

		public Button AgreeButton { get { return _agreeButton; } }
		public Button DisagreeButton { get { return _disagreeButton; } }

		public void Init (ConsentConfig config)
		{
			_stage1.SetActive(true);
			_stage2.SetActive(false);

			if (_additionalTexts.Count > 0)
			{
				foreach (Text additionalText in _additionalTexts)
					Destroy(additionalText.gameObject);
				_additionalTexts.Clear();
			}

			// Clearing first keeps buttons from acting on the previous config.
			_agreeButton.onClick.RemoveAllListeners();
			_disagreeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.RemoveAllListeners();
			_privacyLinkButton.onClick.RemoveAllListeners();

			_headerText.text = config.AgreementHeaderText;
			_agreeButton.onClick.AddListener(() =>
			{
				Final(config, true);
			});
			_disagreeButton.onClick.AddListener(() =>
			{
				Final(config, false);
			});
			string text = config.AgreementTextAsset.text;
			// Пагинация текста
			if (text.Length > 1000)
			{
				string[] lines = SplitToLines(text, 1000).ToArray();
				// The first page uses the original Text; each further page goes to a copy under
				// the same parent, so the layout stacks them.
				_agreementText.text = lines[0];
				if (lines.Length > 1)
				{
					for (int i = 1; i < lines.Length; i++)
					{
						Text additionalText = Instantiate(_agreementText, _agreementText.transform.parent);
						additionalText.text = lines[i];
						_additionalTexts.Add(additionalText);
					}
				}
			}
			else
			{
				_agreementText.text = text;
			}

			_hintText.text = config.HintText;

			_privacyLinkText.text = config.PrivacyLinkText;
			_privacyLinkButton.onClick.AddListener(() =>
			{
				Application.OpenURL(config.PrivacyURL);
			});
		}

		private void Final (ConsentConfig config, bool result)
		{
			_stage1.SetActive(false);
			_stage2.SetActive(true);

			_finalText.text = result ? config.AcceptText : config.DeclineText;
			// The choice is stored only when close is pressed; picking agree or decline alone
			// records nothing.
			_closeButton.onClick.AddListener(() =>
			{
				SendConsent(config.Id, result);
			});
		}

		private void SendConsent (string id, bool result)
		{
			if (result)
				Consent.Agree(id);
			else
				Consent.Decline(id);
		}

		private IEnumerable<string> SplitToLines(string stringToSplit, int maxLineLength)
		{
			string[] lines = stringToSplit.Split('\n');
			StringBuilder paragraph = new StringBuilder();
			foreach (string line in lines)
			{
				// paragraph.Length counts the '\n' added after each line. Example with max 1000:
				// lines of 600 and 500 give 600+0 ≤ 1000, stored as 601 chars; then 500+601 >
				// 1000, so the 600-char page is yielded and the 500-char line starts the next one.
				if (line.Length + paragraph.Length <= maxLineLength)
				{
					paragraph.Append(line + '\n');
				}
				else
				{
					if (paragraph.Length > 0)
					{
						yield return paragraph.ToString().Trim();
						paragraph.Length = 0;
						paragraph.Capacity = 0;
					}
					string overflow = line;
					// A single line over the limit is cut into full-size chunks; 2500 chars yield
					// 1000 and 1000, and the last 500 start a new page.
					while (overflow.Length > maxLineLength)
					{
						yield return overflow.Substring(0, maxLineLength);
						overflow = overflow.Substring(maxLineLength);
					}
					paragraph.Append(overflow + '\n');
				}
			}
			// The final page is always yielded, trimmed of its trailing newline.
			yield return paragraph.ToString().Trim();
		}
	}
}
