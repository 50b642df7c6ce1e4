/*
 * Abstract Unity spin-button component exposing state-change and auto-spin events, plus two view
 * methods that subclasses must implement.
 */
namespace Slotmachine.UI
{
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public abstract class SpinButtonBase : MonoBehaviour
	{
		public UnityEvent StateChanged;
        public UnityEvent AutoSpinEnabled;

		/// <summary>
		/// Only subclasses can set these two properties; other code can only read them.
		/// </summary>
		public bool IsPointerDown { get; protected set; }
		public SpinButtonState CurrentState { get; protected set; }

		public abstract void SetAutoButtonView ( bool highlighted );
		public abstract void SetButtonState ( SpinButtonState state );
	}
}
