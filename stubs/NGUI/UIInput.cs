// Stand-in for NGUI's UIInput (stubs/NGUI): holds the text typed into it (the host types it).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	[SerializeField]
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}
}
