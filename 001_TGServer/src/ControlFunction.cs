/*
 * What a selectable unit offers to the camera control: selection marker and move target.
 */
using UnityEngine;

public interface ControlFunction
{
	void SetSelected(bool isSelected);
	void SetTarget(Vector3 pos);
}
