/*
 * Command message carrying a Vector3 position for a star-throw request.
 */
using UnityEngine;

namespace GartaLin.Services
{
public class ThrowStarsCmd {
	public Vector3 position;
}
}
