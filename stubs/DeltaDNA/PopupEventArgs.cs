// Stand-in for the deltaDNA SDK's popup event arguments (namespace DeltaDNA), the type that the SDK's own
// IPopup (src/FrozenBubbles/.../HFTInput/IPopup.cs) names in its events; nothing in src/ reads a member of it.
using System;

namespace DeltaDNA
{
	public class PopupEventArgs : EventArgs
	{
	}
}
