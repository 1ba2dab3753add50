/*
 * Dresses this character with equipment meshes. Awake indexes child transforms by name, and Setup
 * destroys the objects left by any earlier Setup. It then instantiates each slot's prefab and
 * rebinds its skinned meshes to same-named bones in that index. The meshes are reparented under
 * this object and the rest of the instance is destroyed. Setup needs that index, so it must run
 * after Awake.
 */
using UnityEngine;
using System.Collections;

public class EquipmentChanger : MonoBehaviour {
	[SerializeField]
	Equipment m_head1 = null;
	public Equipment head1{
		get {return m_head1;}
		set {m_head1=value;}
	}
	
	[SerializeField]
	Equipment m_head2 = null;
	public Equipment head2{
		get {return m_head2;}
		set {m_head2=value;}
	}
	
	[SerializeField]
	Equipment m_arm = null;
	public Equipment arm{
		get {return m_arm;}
		set {m_arm=value;}
	}
	
	[SerializeField]
	Equipment m_body = null;
	public Equipment body{
		get {return m_body;}
		set {m_body=value;}
	}
	
	[SerializeField]
	Equipment m_leg = null;
	public Equipment leg{
		get {return m_leg;}
		set {m_leg=value;}
	}
	
	public bool autoSetup = false;
	
	private Hashtable transformHash = null;
	
	//
	// Unity Methods
	//
	
	void Awake(){
		//make transform list
		Transform[] trs = GetComponentsInChildren<Transform>();
		transformHash = new Hashtable();
		foreach(Transform tr in trs){
			// Only the first transform found for a name is kept, so duplicate names all resolve to
			// that one bone.
			if(!transformHash.ContainsKey(tr.gameObject.name)){
				transformHash.Add(tr.gameObject.name,tr);
			}
		}
	}
	
	void Start () {
		if(autoSetup)Setup();
	}
	
	//
	// Public Methods
	//
	
	public void Setup () {
		// Every slot must be non-null. A slot with no prefab is only cleared.
		Equipment[] equips = new Equipment[]{head1,head2,arm,body,leg};
		foreach(Equipment equip in equips){
			//remove old item
			if(equip.GetObjects()!=null){
				foreach(GameObject obj in  equip.GetObjects()){
					GameObject.Destroy(obj);
				}
				equip.SetObjects(null);
			}
		}
		
		foreach(Equipment equip in equips){
			if(equip.prefab==null)continue;
			
			GameObject prefab = equip.prefab;
			GameObject loadObject = Instantiate(prefab,transform.position,transform.rotation);
			
			GameObject[] attachObject = Attach(loadObject);
			equip.SetObjects(attachObject);
			
			//destroy loaded object
			GameObject.Destroy(loadObject);
		}
		
		//後始末
		Resources.UnloadUnusedAssets();
	}
	
	//装着用スキンメッシュレンダラに留め
	private GameObject[] Attach(GameObject equip){
		
		//get deatils
		SkinnedMeshRenderer[] meshes = equip.GetComponentsInChildren<SkinnedMeshRenderer>();
		
		//replace bones
		foreach(SkinnedMeshRenderer mesh in  meshes){
			Transform[] newBones = new Transform[mesh.bones.Length];
			
			Transform[] bones = mesh.bones;
			for(int j=0; j<bones.Length; j++){
				Transform bone = bones[j];
				
				//search same name transform object
				Transform newBone = null;
				// The Hashtable indexer yields null for an unknown name, so that bone's entry
				// stays null.
				newBone = transformHash[bone.gameObject.name] as Transform;
				
				if(newBone == null){
					continue;
				}
				//replace
				newBones[j] = newBone;
			}
			// The rebuilt array is assigned back in one step.
			mesh.bones = newBones;
		}
		
		GameObject[] objs = new GameObject[meshes.Length];
		for(int i=0; i<meshes.Length; i++){
			//replace parent
			SkinnedMeshRenderer mesh = meshes[i];
			mesh.transform.parent = transform;
			
			objs[i] = mesh.gameObject;
		}
		return objs;
	}
	
	// serializable class
	[System.Serializable]
	public class Equipment{
		public GameObject prefab;
		/// <summary>
		/// These are kept so the next Setup can destroy them before attaching new ones.
		/// </summary>
		GameObject[] objects;
		
		public GameObject[] GetObjects(){
			return objects;
		}
		public void SetObjects(GameObject[] objects){
			this.objects = objects;
		}
	}
}
