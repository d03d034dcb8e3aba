/*
 * Contract exposing a Skeleton, three bone-update events and a LateUpdate step.
 */
using UnityEngine;

using Spine;

public interface ISkeletonAnimation {
	event UpdateBonesDelegate UpdateLocal;
	event UpdateBonesDelegate UpdateWorld;
	event UpdateBonesDelegate UpdateComplete;

	void LateUpdate ();

	Skeleton Skeleton { get; }
}
