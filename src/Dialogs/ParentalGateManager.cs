using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Project.Dialogs
{
    /// <summary>
    /// Asks a multiplication that a grown-up answers and a small child can't. The right answer
    /// closes the gate and runs the action; a wrong one only closes it.
    /// </summary>
    public class ParentalGateManager : MonoBehaviour
    {
        private static ParentalGateManager _instance;

        [SerializeField] private GameObject _panel;
        [SerializeField] private Text _questionText;
        [SerializeField] private Button[] _answerButtons;

        private void Awake()
        {
            _instance = this;
        }

        public static void Show(Action onSuccess)
        {
            _instance.Open(onSuccess);
        }

        private void Open(Action onSuccess)
        {
            int a = Random.Range(2, 10);
            int b = Random.Range(3, 10);
            int right = Random.Range(0, _answerButtons.Length);
            _questionText.text = a + " x " + b + " = ?";
            for (int i = 0; i < _answerButtons.Length; i++)
            {
                // Every answer is a multiple of a, only one of them a * b.
                _answerButtons[i].GetComponentInChildren<Text>(true).text = (a * (b + i - right)).ToString();
                Action action = i == right ? onSuccess : null;
                _answerButtons[i].onClick.RemoveAllListeners();
                _answerButtons[i].onClick.AddListener(() => Close(action));
            }
            _panel.SetActive(true);
        }

        private void Close(Action action)
        {
            _panel.SetActive(false);
            if (action != null) action();
        }
    }
}
