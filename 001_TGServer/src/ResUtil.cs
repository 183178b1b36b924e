/*
 * Static helpers that load assets from Unity's Resources folders, instantiate prefabs, attach them
 * under a parent and walk transform hierarchies. Every loader rejects a null or empty path and
 * returns null on failure, logging an error except for an empty sprite path. CreateGameObject
 * chains LoadGameObject, Instantiate and SetAttach and stops at the first null, so callers need
 * only one null check.
 */
using UnityEngine;

public class ResUtil
{
	public static GameObject CreateGameObject(string _path, Transform parent)
	{
		// The parent is checked first, so nothing is loaded or instantiated when there is nowhere
		// to attach the object.
		if(null == parent)
		{
			Debug.LogError("ResUtil::CreateGameObject()[ transfrom == null ] path : " + _path);
			return null;
		}

		GameObject goIns = CreateGameObject(_path);
		if(null == goIns)
		{
			return null;	
		}
		
		SetAttach(goIns.transform, parent);

		return goIns;
	}

	public static GameObject CreateGameObject(string _path)
	{
		GameObject goRes = LoadGameObject(_path );
		if(null == goRes)
		{
			Debug.LogError("ResUtil::CreateGameObject() LoadGameObject [ goRes == null ] path : " + _path );
			return null;
		}
		
		GameObject goIns = GameObject.Instantiate(goRes);
		if(null == goIns)
		{
			Debug.LogError("ResUtil::CreateGameObject() Instantiate [ null == goIns ] path : " + _path );
		}
		return goIns;
	}

	/// <summary> 게임 오브젝트 리소스 로드</summary>
	/// <param name="_path"> Resource 폴더의 경로 뒤에 / 하고 단다 ex ) 리소스 폴더 / Prefabs / gameObjectName </param>
	public static GameObject LoadGameObject(string _path)
	{
		if(null == _path || 0 == _path.Length)
		{
			Debug.LogError("ResUtil::LoadGameObject() [ null == _path ]");
			return null;
		}
		// Without a type, Resources.Load returns an asset of any type at the path. The cast yields
		// null if that asset is not a GameObject, which is then logged like a missing asset.
		GameObject goRes = Resources.Load(_path) as GameObject;
		if(null == goRes)
		{
			Debug.LogError("ResUtil::LoadGameObject() [ null == GameObject ] : " + _path );
			return null;
		}

		return goRes;
	}

	/// <summary> 텍스처 리소스 로드</summary>
	/// <param name="_path"> Resource 폴더의 경로 뒤에 / 하고 단다 ex ) 리소스 폴더 / Textures / textureName </param>
	public static Texture Loadtexture(string _path)
	{
		if(null == _path || 0 == _path.Length)
		{
			Debug.LogError("ResUtil::Loadtexture() [ null == _path ]");
			return null;
		}
		Texture goRes = Resources.Load(_path) as Texture;
		if(null == goRes)
		{
			Debug.LogError("ResUtil::Loadtexture() [ null == Texture ] : " + _path );
			return null;
		}
		
		return goRes;
	}

	/// <summary> 오디오 리소스 로드 </summary>
	/// <param name="_path"> Resource 폴더의 경로 뒤에 / 하고 단다 ex ) 리소스 폴더 / Sound / SoundName </param>
	public static AudioClip LoadAudioClip(string _path)
	{
		if(null == _path || 0 == _path.Length)
		{
			Debug.LogError("ResUtil::LoadAudioClip() [ null == _path ]");
			return null;
		}
		AudioClip audioRes = Resources.Load(_path) as AudioClip;
		if(null == audioRes)
		{
			Debug.LogError("ResUtil::LoadAudioClip() [ null == AudioClip ] : " + _path );
			return null;
		}

		return audioRes;
	}
	
	/// <summary> 텍스트 리소스 로드 </summary>
	/// <param name="_path"> Resource 폴더의 경로 뒤에 / 하고 단다 ex ) 리소스 폴더 / Text / TextAssetName </param>
	public static TextAsset LoadTextAsset(string _path)
	{
		if(null == _path || 0 == _path.Length)
		{
			Debug.LogError("ResUtil::LoadTextAsset() [ null == _path ]");
			return null;
		}

		// Passing typeof(TextAsset) makes Unity consider only text assets at this path.
		TextAsset textRes = Resources.Load(_path, typeof(TextAsset)) as TextAsset;
		if(null == textRes)
		{
			Debug.LogError("ResUtil::LoadTextAsset() [ null == TextAsset ] : " + _path);
			return null;
		}
		return textRes;
	}
	
	public static Sprite LoadSprite(string strPath)
	{
		// Unlike the other loaders, an empty path here returns null without logging.
		if( strPath == null || strPath.Length == 0 ) return null;
		
		Sprite sprite = Resources.Load<Sprite>(strPath);
		if(null == sprite)
		{
			Debug.LogError("ResUtil::LoadSprite() [ null == Sprite ] : " + strPath );
			return null;
		}

		return sprite;
	}

	/// <summary> GameObject Set </summary>
	public static void SetAttach(Transform tChild, Transform tParent)
	{
		if(null == tChild)
		{
			Debug.LogError("ResUtil::SetAttach() [ null == tChild ]");
			return;
		}
		tChild.SetParent( tParent );
		// Resets the local transform so the child sits exactly on its new parent. For UI objects,
		// a zero sizeDelta makes the rect match its anchor area.
		tChild.localPosition = Vector3.zero;
		tChild.localRotation = Quaternion.identity;
		tChild.localScale = Vector3.one;

		if(tChild.GetComponent<RectTransform>())
		{
			tChild.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		}
	}
	
	/// <summary>
	/// Unlike the shorter overload, this one leaves a RectTransform's sizeDelta untouched.
	/// </summary>
	public static void SetAttach(Transform tChild, Transform tParent, Vector3 tLocalPosition, Vector3 tLocalScale)
	{
		if(null == tChild)
		{
			Debug.LogError("ResUtil::SetAttach() [ null == tChild ]");
			return;
		}
		tChild.SetParent( tParent );
		tChild.localPosition = tLocalPosition;
		tChild.localRotation = Quaternion.identity;
		tChild.localScale = tLocalScale;
	}

	/// <summary>
	/// Turns a project path into a Resources.Load path. The path is lowercased, each segment after
	/// the first "resources" segment is kept with a trailing slash, and strName is appended
	/// unchanged. Example: "Assets/Resources/Prefabs/Tank" with "Boss" gives "prefabs/tank/Boss".
	/// Without a resources segment, the result is just strName.
	/// </summary>
	public static string GetEditSelectResPath(string sourcePath, string strName)
	{
		string routPath = string.Empty;
		
		// 전부다 소문자로 
		sourcePath = sourcePath.ToLower();
		
		// 경로를 / 를 기준으로 나눈다 
		string[] strRout = sourcePath.Split('/');
		
		bool bResources = false;
		foreach( string str in strRout )
		{
			// The flag is tested before it is set, so the resources segment itself is left out.
			if( bResources )
			{
				routPath = routPath + str + "/";
			}
			
			if( str.CompareTo( "resources" ) == 0 )
			{
				bResources = true;
			}
		}
		
		routPath += strName;
		
		return routPath;
	}

		
	/// <summary> _trn 에서 이름이 _name 인 transform 을 찾아서 리턴함</summary>
	public static Transform FindName(Transform _trn, string _name)
	{
		// 같은 경우 리턴
		if(_trn.name == _name) 
			return _trn;
		
		// 없을 경우 자식들 중에서 찾는다 
		for(int i=0; i<_trn.childCount; ++i)
		{
			// Depth-first search in child order, checking each node before its children. It
			// returns the first match, or null when nothing in the subtree has the name.
			Transform trnTarget = FindName(_trn.GetChild(i), _name);
			if(trnTarget != null)
				return trnTarget;
		}
		
		return null;
	}

	/// <summary> _trn 의 자식들을 파괴한다. </summary>
	public static void DestoryChild(Transform _trn)
	{
		if(null == _trn)
		{
			return;
		}

		// Object.Destroy is deferred until later in the frame, so childCount does not shrink
		// during this loop and every child is reached by index.
		for(int i=0; i<_trn.childCount; ++i)
		{
			Transform trnTarget = _trn.GetChild(i);
			if(null == trnTarget)
			{
				continue;
			}
			Object.Destroy(trnTarget.gameObject);
		}
	}

	public static void SetChildLayer(Transform _trn, string _str)
	{
		if(null == _trn)
		{
			return;
		}
		for(int i=0; i<_trn.childCount; ++i)
		{
			Transform trnTarget = _trn.GetChild(i);
			if(null == trnTarget)
			{
				continue;
			}
			// Sets every descendant but not _trn itself.
			trnTarget.gameObject.layer = LayerMask.NameToLayer(_str);
			SetChildLayer(trnTarget, _str);
		}
	}
}
