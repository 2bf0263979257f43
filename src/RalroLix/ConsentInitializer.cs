/*
 * Runs the consent flow after the first scene loads. It loads every ConsentConfig and asks a
 * geolocation endpoint whether the device is in the listed region, then walks the configs one at a
 * time. In the region, each unapproved agreement opens ConsentPanel with the game paused and
 * muted; outside it, each is approved automatically. Every Agree or Decline returns through
 * OnAgree or OnDecline, which restarts the check until no agreement is left, and the game is then
 * unpaused. Answers are logged to Firebase and sent to an analytics endpoint.
 */
using Firebase.Analytics;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace RalroLix
{
	public class ConsentInitializer : MonoBehaviour , IConsentListener
	{
		private const string PROJECT_NAME = "mimporridge";
		/// <summary>
		/// Taken from the ANALYTICS_URI environment variable, with a built-in default.
		/// </summary>
		private static readonly string ANALYTICS_URI = System.Environment.GetEnvironmentVariable("ANALYTICS_URI") ?? "http://203.0.113.10:3092/";

		private const string CONSENT_CONFIGS_PATH = "Consent";
		/// <summary>
		/// Geolocation endpoint; the first comma-separated field of its response is read as a
		/// country code.
		/// </summary>
		private static readonly string IPAPI_URI = System.Environment.GetEnvironmentVariable("IPAPI_URI") ?? "http://203.0.113.10:3080/";
		private const float CHECKING_DELAY = 5f;

		/// <summary>
		/// Looked up after ToUpper and Trim on the received code.
		/// </summary>
		private static readonly HashSet<string> EU_CODES = new HashSet<string>()
		{
			"BE",  // Belgium
			"BG",  // Bulgaria
			"CZ",  // Czech Republic
			"DK",  // Denmark
			"DE",  // Germany
			"EE",  // Estonia
			"IE",  // Ireland
			"EL",  // Greece
			"ES",  // Spain
			"FR",  // France
			"HR",  // Croatia
			"IT",  // Italy
			"CY",  // Cyprus
			"LV",  // Latvia
			"LT",  // Lithuania
			"LU",  // Luxembourg
			"HU",  // Hungary
			"MT",  // Malta
			"NL",  // The Netherlands
			"AT",  // Austria
			"PL",  // Poland
			"PT",  // Portugal
			"RO",  // Romania
			"SI",  // Slovenia
			"SK",  // Slovakia
			"FI",  // Finland
			"SE",  // Sweden
			"UK",  // United Kingdom
			"IS",  // Iceland
			"NO",  // Norway
			"LI",  // Liechtenstein
			"CH",  // Switzerland
		};

		internal enum IpapiStatus
		{
			/// <summary>
			/// Zero, the field's initial value, means the region is not known yet.
			/// </summary>
			NOT_RESPONDING = 0,
			EU,
			NOT_EU
		}

		private ConsentPanel _consentPanel;
		private ConsentConfig[] _consentConfigs;
		private IpapiStatus _ipapiStatus = IpapiStatus.NOT_RESPONDING;
		private IEnumerator _checkConsentsCoroutine;
		private IEnumerator _checkStatusAtRuntime;
		/// <summary>
		/// Listener volume saved before muting; restored only if it was above 0.
		/// </summary>
		private float _oldVolume = 0;

		/// <summary>
		/// Ids declined in this session. Decline stores DECLINED, but only APPROVED counts as done,
		/// so after a restart a declined agreement is asked again.
		/// </summary>
		private List<string> _declinedConfigs = new List<string>();
		/// <summary>
		/// Counts panel openings; the "consent" event and the open report are sent only for the
		/// first one.
		/// </summary>
		private int _processedConsents = 0;

		private void Awake ()
		{
			Consent.Subscribe(this);

			_consentPanel = GetComponentInChildren<ConsentPanel>(true);
			LoadConsentConfigs();
			CheckConsents();

			DontDestroyOnLoad(this);
		}

		public void OnAgree(string id)
		{
			// Log to firebase
			FirebaseAnalytics.LogEvent("consent_yes");
			StartCoroutine(Analytics_Result(true));

			// Restarts the check so the next agreement opens or the panel closes. Automatic
			// approval outside the region also lands here and is reported as a yes.
			CheckConsents();
		}

		public void OnDecline (string id)
		{
			// Log to firebase
			FirebaseAnalytics.LogEvent("consent_no");
			StartCoroutine(Analytics_Result(false));

			// add to declined
			_declinedConfigs.Add(id);
			CheckConsents();
		}

		public void OnRewoke(string id)
		{
			// Nothing to do here
		}

		private void CheckConsents()
		{
			// Stops a running check first, so one run drives the panel at a time. Consent.Agree
			// inside that run calls back into here synchronously.
			if (_checkConsentsCoroutine != null)
				StopCoroutine(_checkConsentsCoroutine);

			_checkConsentsCoroutine = CheckConsentsCoroutine();
			StartCoroutine(_checkConsentsCoroutine);
		}

		private IEnumerator CheckConsentsCoroutine ()
		{
			if (_ipapiStatus == IpapiStatus.NOT_RESPONDING) // Ждем результат подтверждения IP пользователя
			{
				// Waits for the region request to finish before choosing what to show.
				yield return StartCoroutine(CheckIpapiStatus());
			}

			if (_consentPanel != null)
			{
				string id = GetNextUnapprovedAgreementId();
				// Example: configs A (approved) and B (undefined) give id B; in the region B's
				// panel opens, outside it B is approved below.
				if (!string.IsNullOrEmpty(id) && _ipapiStatus == IpapiStatus.EU)
				{
					if (_processedConsents == 0)
					{
						FirebaseAnalytics.LogEvent("consent");
						StartCoroutine(Analytics_Open());
					}
					_processedConsents++;

					_consentPanel.gameObject.SetActive(true);
					SetGamePause(true);
					ConsentConfig config = _consentConfigs.Where(x => x.Id == id).First();
					_consentPanel.Init(config);
				}
				else
				{
					if (!string.IsNullOrEmpty(id) && _ipapiStatus == IpapiStatus.NOT_EU)
					{
						Consent.Agree(id);
					}
					// Also reached when nothing is left to ask, which unpauses, unmutes and hides
					// the panel.
					SetGamePause(false);
					FirebaseAnalytics.LogEvent("game_start_consent");
					_consentPanel.gameObject.SetActive(false);
					// The retry loop is started at most once, as _checkStatusAtRuntime is not
					// reset.
					if (_ipapiStatus == IpapiStatus.NOT_RESPONDING && _checkStatusAtRuntime == null)
					{
						_checkStatusAtRuntime = CheckIpapiStatusAtRuntime();
						yield return StartCoroutine(_checkStatusAtRuntime);
					}
				}
			}
		}

		private void OnApplicationPause(bool pause)
		{
			if(pause)
			{
				// Logs each move of the app to the background while this object exists.
				FirebaseAnalytics.LogEvent("roll_up", "consent", string.Empty);
			}
		}

		private IEnumerator CheckIpapiStatusAtRuntime ()
		{
			while (_ipapiStatus == IpapiStatus.NOT_RESPONDING)
			{
				// Waits 5 s of real time, unaffected by a timeScale of 0, and retries only when a
				// network is reachable.
				yield return new WaitForSecondsRealtime(CHECKING_DELAY);
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					if (_checkConsentsCoroutine != null)
						StopCoroutine(_checkConsentsCoroutine);

					Debug.Log("Try to checking player location");
					_checkConsentsCoroutine = CheckConsentsCoroutine();
					yield return StartCoroutine(_checkConsentsCoroutine);
				}
			}
		}

		private void LoadConsentConfigs()
		{
			// Their load order sets the order in which agreements are asked.
			_consentConfigs = Resources.LoadAll<ConsentConfig>(CONSENT_CONFIGS_PATH);
			Debug.Log("Consent configs amount " + _consentConfigs.Length);
			foreach (var config in _consentConfigs)
			{
				ConsentState cs = Consent.GetConsentState(config.Id);
				Debug.Log("Consent " + config.Id + " state is " + cs);
			}
		}

		IEnumerator CheckIpapiStatus ()
		{
			using UnityWebRequest request = UnityWebRequest.Get(IPAPI_URI);
			Debug.Log("Checking EU status");
			yield return request.Send();
			Debug.Log("IPAPI info recieved");
			if (!request.isHttpError && !request.isNetworkError)
			{
				string ipAndCodes = request.downloadHandler.text;
				string[] values = ipAndCodes.Split(',');
				Debug.LogFormat("Geodata: {0}", ipAndCodes);
				if (values.Length < 1)
				{
					_ipapiStatus = IpapiStatus.EU;
					yield break;
				}
				// Example: a body starting "FR,..." gives FR, which is in EU_CODES, so the status
				// becomes EU.
				if (CheckInEu(values[0]))
				{
					Debug.Log("We're in EU");
					_ipapiStatus = IpapiStatus.EU;
				}
				else
				{
					Debug.Log("We're NOT in EU");
					_ipapiStatus = IpapiStatus.NOT_EU;
				}
			}
			else
			{
				Debug.Log("IPAPI Service not responding. Error: " + request.error);
				// A failed request counts as EU, so the panel is shown rather than consent
				// assumed.
				_ipapiStatus = IpapiStatus.EU;
			}
		}

		private bool CheckInEu (string code)
		{
			return EU_CODES.Contains(code.ToUpper().Trim());
		}

		private void OnDestroy()
		{
			if (_checkStatusAtRuntime != null)
				StopCoroutine(_checkStatusAtRuntime);
			if (_checkConsentsCoroutine != null)
				StopCoroutine(_checkConsentsCoroutine);
			Consent.Unsubscribe(this);
		}

		private string GetNextUnapprovedAgreementId()
		{
			foreach (ConsentConfig config in _consentConfigs)
			{
				Debug.Log("checking " + config.Id);
				ConsentState state = Consent.GetConsentState(config.Id);
				// Returns the first config, in load order, that is neither approved nor declined
				// this session; undefined and stored-declined ids both qualify.
				if (state != ConsentState.APPROVED && !_declinedConfigs.Contains(config.Id))
				{
					Debug.Log("Config " + config.Id + " is " + state.ToString());
					return config.Id;
				}
			}
			return null;
		}

		private void SetGamePause (bool pause)
		{
			// A timeScale of 0 halts all scaled-time updates, including AdsManager's interstitial
			// timer.
			Time.timeScale = pause ? 0 : 1;
			MuteAudtioListener(pause);
		}

		private void MuteAudtioListener (bool mute)
		{
			// Saving only a non-zero volume keeps a second mute from overwriting the saved value
			// with 0.
			if (mute && AudioListener.volume != 0)
			{
				_oldVolume = AudioListener.volume;
				AudioListener.volume = 0;
			}
			else if (!mute && _oldVolume > 0) AudioListener.volume = _oldVolume;
		}

		/// <summary>
		/// Отправить на аналитику данные об открытии окна согласия
		/// </summary>
		private IEnumerator Analytics_Open()
		{
			// Fire-and-forget: the response is ignored and the request disposed.
			var request = UnityWebRequest.Get(string.Format("{0}open?project={1}", ANALYTICS_URI, PROJECT_NAME));
			yield return request.Send();
			request.Dispose();
		}

		/// <summary>
		/// Отправить на аналитику результат согласия пользователя
		/// </summary>
		private IEnumerator Analytics_Result(bool agree)
		{
			var request = UnityWebRequest.Get(string.Format("{0}consent?project={1}&answer={2}", ANALYTICS_URI, PROJECT_NAME, agree ? "YES" : "NO"));
			yield return request.Send();
			request.Dispose();
		}
	}
}
