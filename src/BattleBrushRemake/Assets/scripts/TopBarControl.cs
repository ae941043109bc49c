/*
 * Holds inspector-assigned references to top-bar labels and a store button; Start does nothing.
 */
using UnityEngine;

public class TopBarControl : MonoBehaviour
{		
		public UILabel barLabel;
		public GameObject storeButton;
	
		public UILabel starCount;
		
		
		public UILabel worldLabel;
		public UILabel worldStarCount;
		
		// Use this for initialization
		void Start ()
		{
		
		}
}
