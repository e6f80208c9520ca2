/*
 * Items that can be held and used hang under a wrapper object tagged "GravObj" that carries a
 * GravitationalObject, and items touching one another share one wrapper. Holding an item dissolves
 * its wrapper and gives each other item in it a fresh wrapper of its own. Releasing the item joins
 * the wrapper of the item it last touched, or a fresh wrapper if it touched none. Use calls
 * UseLock, and UseRelease undoes it.
 */
using UnityEngine;

public abstract class AbstractItem : MonoBehaviour, ISavable {

	public GameObject GravObj;
	
	public abstract float Height {get;}
	public abstract string Name {get;}
	
	/// <summary>
	/// True with no parent, or when the parent's hierarchy holds only this one item.
	/// </summary>
	protected bool IsAlone {
		get {
			if (transform.parent != null) {
				return transform.parent.gameObject.GetComponentsInChildren<AbstractItem>().Length == 1;
			}
			else return true;
		}
	}
	protected bool IsHolded {
		get;
		private set;
	}
	protected Character UsingCharacter {
		get;
		private set;
	}
	
	private AbstractItem collidingItem = null;
	
	public virtual void ContinuousUse (Character character) {
		return;
	}
	
	public void HoldLock () {
		ReleaseFromGravObj();
		collidingItem = null;
		IsHolded = true;
	}
	
	/// <summary>
	/// After HoldLock, collidingItem holds only items touched while held, because HoldLock cleared
	/// it.
	/// </summary>
	public void HoldRelease () {
		IsHolded = false;
		if (collidingItem == null) AttachToNewGravObj();
		else AttachToItem(collidingItem);
		HoldAfter();
	}
	
	public virtual void UseOnGUI () {
		
	}
	
	public virtual void UseUpdate () {
		if (Input.GetButtonDown("Use")) UseRelease();
	}
	
	public void Reset () {
		ReleaseFromGravObj();
		AttachToNewGravObj();
	}
	
	public abstract void Use (Character character);
	
	public abstract void RandomizeParameters();
	
	public abstract string CreationKey {get;}
	
	protected void AttachToItem (AbstractItem item) {
		GravitationalObject gravObj = item.GetComponentInParent<GravitationalObject>();
		transform.parent = gravObj.transform;
	}
	
	protected void AttachToNewGravObj () {
		GameObject go = (GameObject) Instantiate(GravObj);
		go.name = string.Format("{0} - GravObj", Name);
		GravitationalObject newObj = go.GetComponent<GravitationalObject>();
		// The position is kept relative to the nearest planet, which need not be at the origin.
		newObj.transform.position = transform.position;
		newObj.ScanForPlanet();
		Vector3 center = newObj.GravityCenter != null ? newObj.GravityCenter.transform.position : Vector3.zero;
		newObj.position = transform.position - center;
		newObj.position.r -= Height/2;
		// Local up points away from the gravity centre along the position vector.
		newObj.transform.rotation = Quaternion.LookRotation(Quaternion.AngleAxis(newObj.position.phi * Mathf.Rad2Deg, Vector3.up) * Quaternion.AngleAxis(newObj.position.theta * Mathf.Rad2Deg, Vector3.right) * Vector3.forward, newObj.position);
		newObj.transform.position = center + (Vector3)newObj.position;
		transform.parent = newObj.transform;
		transform.localPosition = new Vector3(0, Height/2, 0);
		foreach (Behaviour comp in GetComponents<Behaviour>()) {
			comp.enabled = true;
		}
	}
	
	protected virtual void HoldAfter () {
		
	}
	
	protected void OnTriggerEnter (Collider coll) {
		if (coll.tag == "Item") {
			collidingItem = coll.GetComponent<AbstractItem>();
			GravitationalObject attachedObj = coll.GetComponentInParent<GravitationalObject>();
			GravitationalObject thisObj = GetComponentInParent<GravitationalObject>();
			// Both items get this event. The lower radius, or on equal radii the smaller instance
			// ID, picks exactly one of the pair to attach, so two touching items never parent to
			// each other.
			if (!IsHolded && !collidingItem.IsHolded && (attachedObj.position.r < thisObj.position.r || attachedObj.position.r == thisObj.position.r && attachedObj.GetInstanceID() < thisObj.GetInstanceID())) {
				ReleaseFromGravObj();
				AttachToItem(collidingItem);
			}
		}
	}
	
	/// <summary>
	/// Only the tracked item clears the field, so leaving some other item's trigger keeps it.
	/// </summary>
	protected void OnTriggerExit (Collider coll) {
		if (coll.tag == "Item") {
			AbstractItem collItem = coll.GetComponent<AbstractItem>();
			if (collItem == collidingItem) collidingItem = null;
		}
	}
	
	protected void OnTriggerStay (Collider coll) {
		
	}
	
	protected virtual void Start () {
		
	}
	
	protected virtual void Update () {

	}
	
	/// <summary>
	/// Must come before UseRelease, which reads UsingCharacter without a null check.
	/// </summary>
	protected void UseLock (Character character) {
		UsingCharacter = character;
		character.UsingItem = this;
		character.InputEnabled = false;
	}
	
	protected void UseRelease () {
		UsingCharacter.UsingItem = null;
		UsingCharacter.InputEnabled = true;
		UsingCharacter = null;
	}
	
	private void ReleaseFromGravObj () {
		if (transform.parent != null && transform.parent.gameObject.tag == "GravObj") {
			GameObject parent = transform.parent.gameObject;
			// Unparent before collecting, so this item is not rewrapped; the others get new
			// parents before Destroy takes effect at the end of the frame, so they survive it.
			transform.parent = null;
			AbstractItem[] detachedComponents = parent.GetComponentsInChildren<AbstractItem>();
			Destroy(parent);
			foreach (AbstractItem item in detachedComponents) {
				item.AttachToNewGravObj();
			}
		}
	}

    /// <summary>
    /// Stores the local transform under "pos", "rot" and "scal", the keys Load reads back.
    /// </summary>
    public virtual JSONObject Save(SavingSystem system)
    {
        JSONObject data = JSONObject.obj;
        data["pos"] = JSONTemplates.FromVector3(transform.localPosition);
        data["rot"] = JSONTemplates.FromQuaternion(transform.localRotation);
        data["scal"] = JSONTemplates.FromVector3(transform.localScale);
        return data;
    }

    public virtual void Load(JSONObject data, SavingSystem system)
    {
        transform.localPosition = JSONTemplates.ToVector3(data["pos"]);
        transform.localRotation = JSONTemplates.ToQuaternion(data["rot"]);
        transform.localScale = JSONTemplates.ToVector3(data["scal"]);
    }
}
