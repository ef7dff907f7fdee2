/*
 * A ScriptableObject holding editor toggles for gizmo and marker drawing, with a static instance
 * field.
 */
using UnityEngine;

public class SerializedEditorSettings : ScriptableObject {

    public static SerializedEditorSettings instance;

	public bool drawObjectGizmos = true;
	public bool drawPathGizmos = true;
	public bool drawEntryPoints = true;
	public bool drawObjectGuids = true;
}
