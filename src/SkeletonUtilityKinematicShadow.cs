/*
 * Builds a physics copy of a bone hierarchy and makes the visible bones follow it. Start clones
 * this object, strips joints, rigidbodies and colliders from the original, and pairs each
 * physics-driven clone bone with the original bone that has the same bone name. FixedUpdate then
 * drives the clone root to this object's pose and copies each paired clone bone's local pose back
 * onto its original.
 */
using System.Collections.Generic;

using UnityEngine;



public class SkeletonUtilityKinematicShadow : MonoBehaviour
{

	public Transform parent;



	/// <summary>
	/// Maps each clone bone to its original bone; filled once in Start and read every FixedUpdate.
	/// </summary>
	Dictionary<Transform, Transform> shadowTable;

	GameObject shadowRoot;


    public bool hideShadow = true;

	void Start()
	{
		//make a copy of ourself and remove ourself
		shadowRoot = UnityEngine.Object.Instantiate(gameObject) as GameObject;
        if (hideShadow)
        {
            shadowRoot.hideFlags = HideFlags.HideInHierarchy;
        }

		//setup shadow hierarchy
		if (parent == null)
		{
			shadowRoot.transform.parent = transform.root;
		}
		else
		{
			shadowRoot.transform.parent = parent;
		}

		//setup ilegal rigidbody - destroying de compoenent on the same frame can lead to problems
        shadowTable = new Dictionary<Transform, Transform>();
        // Removes the clone's copy of this component so only the original drives the shadow.
        Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());

		shadowRoot.transform.position = transform.position;
		shadowRoot.transform.rotation = transform.rotation;
		// The distance to the transformed right vector is the world scale along x, so a lossy x
		// scale of 2 gives a lossyDifference of 2.
		Vector3 unitVectorWithSameLossyScale = transform.TransformPoint(Vector3.right);
		float lossyDifference = Vector3.Distance(transform.position, unitVectorWithSameLossyScale);

		shadowRoot.transform.localScale = Vector3.one;

		Joint[] joints = shadowRoot.GetComponentsInChildren<Joint>();
		foreach (Joint joint in joints)
		{
			// The clone is reset to unit scale, so anchors absorb the lost scale, e.g. (1,0,0)
			// becomes (2,0,0) at scale 2.
			joint.connectedAnchor *= lossyDifference;
		}


		//clean real object
		Joint[] joints2 = GetComponentsInChildren<Joint>();
		foreach (Joint joint in joints2)
		{
			Destroy(joint);
		}

		Rigidbody[] rbs = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rb in rbs)
		{
			Destroy(rb);
		}

		Collider[] colls = GetComponentsInChildren<Collider>();
		foreach (Collider c in colls)
		{
			Destroy(c);
		}

        SkeletonUtilityBone[] suBonesShadow = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
        SkeletonUtilityBone[] suBonesParent = GetComponentsInChildren<SkeletonUtilityBone>();

		foreach (SkeletonUtilityBone parentBone in suBonesParent)
		{
			if (parentBone.gameObject == gameObject) continue;
			foreach (SkeletonUtilityBone shadowBone in suBonesShadow)
			{
				// Only clone bones with a Rigidbody are paired; two original bones with one name
				// would both match the same clone bone and make Add throw.
				if (shadowBone.GetComponent<Rigidbody>() == null) continue;
				if (shadowBone.boneName == parentBone.boneName)
				{
					shadowTable.Add(shadowBone.transform, parentBone.transform);
					break;
				}
			}
		}

		foreach (SkeletonUtilityBone bone in suBonesShadow)
		{
			Destroy(bone);
		}
	}

	void FixedUpdate()
	{
		// The clone root must keep a Rigidbody, or this throws on every physics step.
		shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);

		foreach (KeyValuePair<Transform, Transform> pair in shadowTable)
		{
			pair.Value.localPosition = pair.Key.localPosition;
			pair.Value.localRotation = pair.Key.localRotation;
		}
	}
}
