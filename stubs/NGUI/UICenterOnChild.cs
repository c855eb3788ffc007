// Stands in for NGUI (UICenterOnChild): real: CenterOn has the scroll view above it bring the child to its centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject;

	public void CenterOn(Transform target)
	{
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view != null) view.CenterOn(target);
		centeredObject = target.gameObject;
	}
}
