/*
 * An editor control pairing a dropdown for the super type with an input field for how many bubbles
 * that super needs. The superType and bubblesRequired properties read and write the controls
 * directly. User edits raise SuperTypeChanged with the picked option's text, and
 * QuantityRequiredChanged with the parsed number or -1 when the text isn't an integer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace QuameVio.Lannodex {

	public class SuperTurningLevelEditor : MonoBehaviour {

		#region Events
		public event Action<int> QuantityRequiredChanged;
		public event Action<string> SuperTypeChanged;
		#endregion

		#region Local Members
		#region Serializable
		[SerializeField] private InputField   quantityInput   ;
		[SerializeField] private Dropdown     m_superDropdown ;
		#endregion
		#endregion

		#region Properties
		public string superType {
			get {
				return m_superDropdown.options[m_superDropdown.value].text ;
			}
			
			// Matches option text exactly; null or empty selects "None", and a value with no
			// matching option leaves the selection unchanged and logs an error.
			set {
				string desiredText = (!string.IsNullOrEmpty(value)) ? value : "None";
				for (int i = 0; i < m_superDropdown.options.Count; ++i) {
					var option = m_superDropdown.options[i];
					if (option.text == desiredText) {
						m_superDropdown.value = i;
						return ;
					}
				}
				Debug.LogError("Could not find dropdown option for superType " + value);
			}
		}
		/// <summary>
		/// Returns -1 for text that isn't an integer, such as empty or "5a"; "12" gives 12.
		/// </summary>
		public int bubblesRequired {
			get {
				string inputText = quantityInput.text;
				int result = -1;
				if (int.TryParse(inputText, out result)) {
					return result ;
				} else {
					Debug.LogError("A non integer value was entered for the bubbles required to use a Super. Please enter an integer only.");
					return -1;
				}
			}
			
			set {
				quantityInput.text = value.ToString();				
			}
		}
		#endregion


		#region Event Handlers
		private void OnEnable() {
			m_superDropdown.onValueChanged.AddListener(HandleSuperDowndownValueChanged);
			quantityInput.onEndEdit.AddListener(HandleChangedQuantityText);
		}

		private void OnDisable() {
			m_superDropdown.onValueChanged.RemoveListener(HandleSuperDowndownValueChanged);
			quantityInput.onEndEdit.RemoveListener(HandleChangedQuantityText);
		}

		private void HandleSuperDowndownValueChanged(int pickedValue) {
			// The same string the superType getter would return for this selection.
			var superType = m_superDropdown.options[pickedValue].text ;
			if (null != SuperTypeChanged) {
				SuperTypeChanged(superType);
			}
		}

		/// <summary>
		/// Runs on end of edit, not on each keystroke, so listeners see only finished values.
		/// </summary>
		private void HandleChangedQuantityText(string newQuantityText) {
			int result = -1;
			if (int.TryParse(newQuantityText, out result)) {
				if (null != QuantityRequiredChanged) {
					QuantityRequiredChanged(result) ;
				}

			} else {
				Debug.LogError("A non integer value was entered for the bubbles required to use a Super. Please enter an integer only.");
				if (null != QuantityRequiredChanged) {
					QuantityRequiredChanged(-1) ;
				}
			}

		}
		#endregion

	}

}
