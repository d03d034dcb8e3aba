/*
 * Keeps a set of particle-state arrays (sizes, lifetimes, velocities, positions, colours, flags
 * and integer ids) as public fields and can produce an independent copy of all of them. The class
 * itself never allocates, resizes or fills these arrays, and Clone expects every one of the 46 to
 * be non-null. Every element type is a value type, so copying each array with Array.Clone is
 * enough for the copy to share no data with the source, and later writes to either instance never
 * show up in the other.
 */
using UnityEngine;

namespace ParticlePlayground
{
    /// <summary>
    /// Marking the class serializable lets Unity store an instance held in a serialized field of a
    /// component or asset, together with the arrays below.
    /// </summary>
    [System.Serializable]
    public class PlaygroundCache
    {
        /// <summary>
        /// HideInInspector only hides a field from the Inspector; these public arrays are still
        /// serialized, so their contents persist with the owning object.
        /// </summary>
        [HideInInspector] public float[] initialSize;
        [HideInInspector] public float[] size;
        [HideInInspector] public float[] rotation;
        [HideInInspector] public float[] life;
        [HideInInspector] public float[] lifetimeSubtraction;
        [HideInInspector] public float[] birth;
        [HideInInspector] public float[] birthDelay;
        [HideInInspector] public float[] death;
        [HideInInspector] public bool[] emission;
        [HideInInspector] public bool[] rebirth;
        [HideInInspector] public float[] lifetimeOffset;
        /// <summary>
        /// Vector3 is a struct, so Clone duplicates every vector value rather than sharing
        /// references with the source.
        /// </summary>
        [HideInInspector] public Vector3[] velocity;
        [HideInInspector] public Vector3[] initialVelocity;
        [HideInInspector] public Vector3[] initialLocalVelocity;
        [HideInInspector] public Vector3[] position;
        [HideInInspector] public Vector3[] targetPosition;
        [HideInInspector] public Vector3[] targetDirection;
        [HideInInspector] public Vector3[] previousTargetPosition;
        [HideInInspector] public Vector3[] previousParticlePosition;
        [HideInInspector] public Vector3[] collisionParticlePosition;
        [HideInInspector] public Vector3[] localSpaceMovementCompensation;
        [HideInInspector] public Vector3[] scatterPosition;
        [HideInInspector] public float[] initialRotation;
        [HideInInspector] public float[] rotationSpeed;
        /// <summary>
        /// Color32 stores each channel as a byte from 0 to 255, so these colours take four bytes
        /// per entry rather than the sixteen of Color.
        /// </summary>
        [HideInInspector] public Color32[] color;
        [HideInInspector] public Color32[] scriptedColor;
        [HideInInspector] public Color32[] initialColor;
        [HideInInspector] public int[] lifetimeColorId;
        [HideInInspector] public bool[] noForce;
        [HideInInspector] public bool[] isNonBirthed;
        [HideInInspector] public bool[] isFirstLoop;
        [HideInInspector] public bool[] simulate;
        [HideInInspector] public bool[] changedByProperty;
        [HideInInspector] public bool[] changedByPropertyColor;
        [HideInInspector] public bool[] changedByPropertyColorLerp;
        [HideInInspector] public bool[] changedByPropertyColorKeepAlpha;
        [HideInInspector] public bool[] changedByPropertySize;
        [HideInInspector] public bool[] changedByPropertyTarget;
        [HideInInspector] public bool[] changedByPropertyDeath;
        [HideInInspector] public int[] propertyTarget;
        [HideInInspector] public int[] propertyId;
        [HideInInspector] public int[] propertyColorId;
        [HideInInspector] public int[] manipulatorId;
        [HideInInspector] public int[] excludeFromManipulatorId;
        [HideInInspector] public bool[] isMasked;
        [HideInInspector] public float[] maskAlpha;

        /// <summary>
        /// Returns a new cache whose 46 arrays are each a fresh copy of the matching array here,
        /// with the same length and values; a null array makes its Clone call throw
        /// NullReferenceException, and because that exception leaves the initializer early, no
        /// partly built copy is ever returned.
        /// </summary>
        public PlaygroundCache Clone()
        {
            // The initializer lists fields in a different order from the declarations; order has
            // no effect since each assignment reads only its own source array, but a field added
            // above must also be added here or the copy leaves it null.
            return new PlaygroundCache
            {
                initialSize = initialSize.Clone() as float[],
                size = size.Clone() as float[],
				life = life.Clone() as float[],
				lifetimeSubtraction = lifetimeSubtraction.Clone() as float[],
				rotation = rotation.Clone() as float[],
                birth = birth.Clone() as float[],
                birthDelay = birthDelay.Clone() as float[],
                death = death.Clone() as float[],
                emission = emission.Clone() as bool[],
                rebirth = rebirth.Clone() as bool[],
                lifetimeOffset = lifetimeOffset.Clone() as float[],
                velocity = velocity.Clone() as Vector3[],
                initialVelocity = initialVelocity.Clone() as Vector3[],
                initialLocalVelocity = initialLocalVelocity.Clone() as Vector3[],
                position = position.Clone() as Vector3[],
                targetPosition = targetPosition.Clone() as Vector3[],
                targetDirection = targetDirection.Clone() as Vector3[],
                previousTargetPosition = previousTargetPosition.Clone() as Vector3[],
                previousParticlePosition = previousParticlePosition.Clone() as Vector3[],
                collisionParticlePosition = collisionParticlePosition.Clone() as Vector3[],
                localSpaceMovementCompensation = localSpaceMovementCompensation.Clone() as Vector3[],
                scatterPosition = scatterPosition.Clone() as Vector3[],
                initialRotation = initialRotation.Clone() as float[],
                rotationSpeed = rotationSpeed.Clone() as float[],
                color = color.Clone() as Color32[],
                scriptedColor = scriptedColor.Clone() as Color32[],
                initialColor = initialColor.Clone() as Color32[],
				lifetimeColorId = lifetimeColorId.Clone() as int[],
                noForce = noForce.Clone() as bool[],
				changedByProperty = changedByProperty.Clone() as bool[],
				changedByPropertyColor = changedByPropertyColor.Clone() as bool[],
				changedByPropertyColorLerp = changedByPropertyColorLerp.Clone() as bool[],
				changedByPropertyColorKeepAlpha = changedByPropertyColorKeepAlpha.Clone() as bool[],
				changedByPropertySize = changedByPropertySize.Clone() as bool[],
				changedByPropertyTarget = changedByPropertyTarget.Clone() as bool[],
				changedByPropertyDeath = changedByPropertyDeath.Clone() as bool[],
				propertyTarget = propertyTarget.Clone() as int[],
				propertyId = propertyId.Clone() as int[],
				excludeFromManipulatorId = excludeFromManipulatorId.Clone() as int[],
				propertyColorId = propertyColorId.Clone() as int[],
				manipulatorId = manipulatorId.Clone() as int[],
				isMasked = isMasked.Clone() as bool[],
				maskAlpha = maskAlpha.Clone() as float[],
                isNonBirthed = isNonBirthed.Clone() as bool[],
                isFirstLoop = isFirstLoop.Clone() as bool[],
                simulate = simulate.Clone() as bool[]
			};
        }
    }
}
