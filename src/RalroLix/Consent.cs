using UnityEngine;
using RalroLix;
using System.Collections.Generic;
using System;

namespace RalroLix
{
	/// <summary>
	/// Implements access to the system of checking client consents
	/// </summary>
	public static class Consent
	{
		/// <summary>
		/// Resources path of the prefab that holds ConsentInitializer and its ConsentPanel.
		/// </summary>
		private const string CONSENT_PANEL_PATH = "Consent/Panel/ConsentUI";

		/// <summary>
		/// Tracks subscribers so the same listener is never attached to the events twice.
		/// </summary>
		private static List<IConsentListener> _listeners = new List<IConsentListener>();
		private static IConsentListener _consentInitializer;

		// events
		private static event Action<string> _onAgree;
		private static event Action<string> _onDecline;
		private static event Action<string> _onRewoke;
		// Load the consent window at game initialization
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
		private static void LoadConsentPanel()
		{
			ConsentInitializer prefab = Resources.Load<ConsentInitializer>(CONSENT_PANEL_PATH);
			_consentInitializer = UnityEngine.Object.Instantiate(prefab);
		}
		/// <summary>
		/// Gets the player consent state
		/// </summary>
		/// <param name="id">Agreement ID</param>
		public static bool IsPlayerAgree (string id)
		{
			// Stored under id + "_consent", e.g. "ralrolix" reads "ralrolix_consent"; a missing
			// key reads as UNDEFINED.
			int cs = PlayerPrefs.GetInt(id + "_consent", (int)ConsentState.UNDEFINED);
			return cs == (int)ConsentState.APPROVED;
		}
		/// <summary>
		/// Gets the state of agreement
		/// </summary>
		public static ConsentState GetConsentState(string id)
		{
			int cs = PlayerPrefs.GetInt(id + "_consent", (int)ConsentState.UNDEFINED);
			Debug.Log((ConsentState)cs);
			return (ConsentState)cs;
		}
		/// <summary>
		/// Confirm the contract
		/// </summary>
		/// <param name="id">Agreement ID</param>
		public static void Agree(string id)
		{
			// The state is saved before the event fires, so listeners that read it see the new
			// value.
			PlayerPrefs.SetInt(id + "_consent", (int)ConsentState.APPROVED);
			if (_onAgree != null)
				_onAgree(id);
		}
		/// <summary>
		/// Decline the contract
		/// </summary>
		/// <param name="id">Agreement ID</param>
		public static void Decline(string id)
		{
			PlayerPrefs.SetInt(id + "_consent", (int)ConsentState.DECLINED);
			if (_onDecline != null)
				_onDecline(id);
		}
		/// <summary>
		/// Cancel the contract
		/// </summary>
		/// <param name="id">Agreement ID</param>
		public static void Rewoke (string id)
		{
			// Deleting the key makes GetConsentState return UNDEFINED again.
			PlayerPrefs.DeleteKey(id + "_consent");
			if (_onRewoke != null)
				_onRewoke(id);
		}
		/// <summary>
		/// Subscribe to notices of consent changes
		/// </summary>
		public static void Subscribe(IConsentListener listener)
		{
			if (!_listeners.Contains(listener))
			{
				_onAgree += listener.OnAgree;
				_onDecline += listener.OnDecline;
				_onRewoke += listener.OnRewoke;
				_listeners.Add(listener);
			}
		}
		/// <summary>
		/// Unsubscribe from notifications about consent changes
		/// </summary>
		public static void Unsubscribe(IConsentListener listener)
		{
			if (_listeners.Contains(listener))
			{
				_onAgree -= listener.OnAgree;
				_onDecline -= listener.OnDecline;
				_onRewoke -= listener.OnRewoke;
				_listeners.Remove(listener);
			}
		}
	}
}
