using UnityEngine;

namespace GartaLin.Components
{
	/// <summary>
	/// Proxy collider.
	/// </summary>
	public class ProxyCollider : MonoBehaviour
	{
		/// <summary>
		/// The parent.
		/// </summary>
		public GameObject parent;
	}
}
