/*
 * Property attribute carrying one flag, modifiable, which is false unless true is passed.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
	public readonly bool modifiable;

	public ReadOnlyAttribute(bool _modifiable = false)
	{
		modifiable = _modifiable;
	}
}
