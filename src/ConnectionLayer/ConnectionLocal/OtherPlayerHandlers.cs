/*
 * Hero management handlers run by LocalConnection: creating a hero with a checked name, choosing
 * the active hero, removing a hero, and checking a name without saving. Selection and removal find
 * the hero by a linear search of PlayerInfo.Instance.Heroes for a matching HeroGuid. When none
 * matches, the index ends equal to the hero count and the request fails with UnknownId. Each
 * change is saved to PlayerPrefs before success is reported.
 */
using System.Collections;
using Connection;
using UnityEngine;

namespace ConnectionLayer.ConnectionLocal
{
    public class CreateHeroHandler : CoroutineHandler<CreateHeroContext>
    {
        protected override IEnumerator Process(CreateHeroContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            // The name is checked before any hero is built, so a bad name leaves the roster
            // unchanged and returns the checker's own error code.
            var nameErr = Helpers.CheckHeroName(context.HeroName);
            if (nameErr != ErrorCode.Success)
            {
                context.ErrorCode = nameErr;
                yield break;
            }
            var newHero = HeroStats.HACK_CreateNewHero(context.HeroId);
            // A null hero means the HeroId is unknown.
            if (newHero == null)
            {
                context.ErrorCode = ErrorCode.UnknownId;
                yield break;
            }
            newHero.HACK_SetHeroName(context.HeroName);
            // The new hero is appended at the end and the active hero stays the same.
            PlayerInfo.Instance.Heroes.Add(newHero);
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }

    public class SetActiveHeroHandler : CoroutineHandler<SetActiveHeroContext>
    {
        protected override IEnumerator Process(SetActiveHeroContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            int heroIndex = 0;
            int heroesCount = PlayerInfo.Instance.Heroes.Count;
            while (heroIndex < heroesCount)
            {
                if (PlayerInfo.Instance.Heroes[heroIndex].HeroGuid == context.HeroGuid)
                {
                    break;
                }
                heroIndex++;
            }
            if (heroIndex < 0 || heroIndex >= PlayerInfo.Instance.Heroes.Count)
            {
                context.ErrorCode = ErrorCode.UnknownId;
                yield break;
            }
            // A found index can still be refused by HACK_SetActiveHero, which is also reported as
            // UnknownId.
            if (!PlayerInfo.Instance.HACK_SetActiveHero(heroIndex))
            {
                context.ErrorCode = ErrorCode.UnknownId;
                yield break;
            }
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }

    public class RemoveHeroHandler : CoroutineHandler<RemoveHeroContext>
    {
        protected override IEnumerator Process(RemoveHeroContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            int heroIndex = 0;
            int heroesCount = PlayerInfo.Instance.Heroes.Count;
            while (heroIndex < heroesCount)
            {
                if (PlayerInfo.Instance.Heroes[heroIndex].HeroGuid == context.HeroGuid)
                {
                    break;
                }
                heroIndex++;
            }
            if (heroIndex < 0 || heroIndex >= PlayerInfo.Instance.Heroes.Count)
            {
                context.ErrorCode = ErrorCode.UnknownId;
                yield break;
            }
            // Take heroes A, B and C with C active at index 2. Removing A moves C to index 1, and
            // the first branch below sets the active index to 1. Removing C itself leaves two
            // heroes, so the second branch sets the index to 1, which is now B.
            PlayerInfo.Instance.Heroes.RemoveAt(heroIndex);
            // A hero removed before the active one shifts it down a place; otherwise the index is
            // kept in range after removal. Removing the last hero passes -1.
            if (heroIndex < PlayerInfo.Instance.ActiveHeroIndex)
            {
                PlayerInfo.Instance.HACK_SetActiveHero(PlayerInfo.Instance.ActiveHeroIndex - 1);
            }
            else if (PlayerInfo.Instance.ActiveHeroIndex >= PlayerInfo.Instance.Heroes.Count)
            {
                PlayerInfo.Instance.HACK_SetActiveHero(PlayerInfo.Instance.Heroes.Count - 1);
            }
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }

    public class CheckHeroNameHandler : CoroutineHandler<CheckHeroNameContext>
    {
        protected override IEnumerator Process(CheckHeroNameContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            var nameErr = Helpers.CheckHeroName(context.HeroName);
            if (nameErr != ErrorCode.Success)
            {
                context.ErrorCode = nameErr;
                yield break;
            }
            // Only checks the name; nothing is changed or saved.
            context.Success = true;
        }
    }
}
