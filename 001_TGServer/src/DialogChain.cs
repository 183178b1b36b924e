/*
 * A serializable holder for the list of IDialog instances that Dialog.Close closes together.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DialogChain
{
	public List<IDialog> Dialogs = new List<IDialog>();	///< contain IDialog child instances.
}
