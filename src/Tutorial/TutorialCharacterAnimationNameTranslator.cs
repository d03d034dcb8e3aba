/*
 * Maps tutorial character states to animation names and back; only Idle and Emotion1 have their
 * own names, everything else shares disable.
 */
namespace Tutorial
{
    public static class TutorialCharacterAnimationNameTranslator
    {
        private const string IdleName = "idle";
        /// <summary>
        /// The Emotion1 state uses the name emotion2; GetState matches the same constant, so both
        /// directions agree.
        /// </summary>
        private const string Emotion1Name = "emotion2";
        private const string DisableName = "disable";

        public static string GetName(TutorialCharacterAnimationState state)
        {
            switch (state)
            {
                case TutorialCharacterAnimationState.Idle:
                    return IdleName;
                case TutorialCharacterAnimationState.Emotion1:
                    return Emotion1Name;
                // Any other state maps to disable, so those states share one name and don't
                // round-trip.
                default:
                    return DisableName;
            }
        }

        public static TutorialCharacterAnimationState GetState(string stateName)
        {
            switch (stateName)
            {
                case IdleName:
                    return TutorialCharacterAnimationState.Idle;
                case Emotion1Name:
                    return TutorialCharacterAnimationState.Emotion1;
                // Unknown names, including null, which a string switch sends to default, come back
                // as Disable.
                default:
                    return TutorialCharacterAnimationState.Disable;
            }
        }
    }
}
