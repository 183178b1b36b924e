/*
 * Dialogs share one static stack of DialogChain. Open pushes a new chain only when it is called
 * without a chain. Close pops the top chain and closes every dialog in it, even if that chain was
 * opened by a different dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// dialog를 인터페이스로 가져감.
/// dialog의 상태 정보도 인터페이스로 정의를 가져감.
/// 
/// open() -----------> active(on) ------------> close()
/// 
/// </summary>
public class Dialog : MonoBehaviour, IDialog {

    static System.Action<IDialog> bev;

	static Stack<DialogChain> managedDialog = new Stack<DialogChain>();	///< 열기를 하면 Push/ 닫기하면 Pop.

	IEnumerator Start () {
		yield break;
	}

	void Update () {
	
	}

	public virtual void Init()
	{

	}

	public virtual void Open(DialogChain chain = null)
	{
		if (chain == null)
		{
			managedDialog.Push( chain == null ? new DialogChain() : chain);
		}
		//Dialog 시작.
	}

	public virtual void Close()
	{
		// Pop throws InvalidOperationException when the stack is empty, so a Close without a
		// matching push fails.
		DialogChain myDialogChain = managedDialog.Pop();

		myDialogChain.Dialogs.ForEach(s => s.Close() );
	}

}
