/*
 * Tracks whether skip was pressed; Show activates the object and clears the flag, so each showing
 * starts unskipped.
 */
namespace Tutorial
{
	public class SkipTutorialButton : MonoBehaviourExt
	{
		public bool Skipped { get; private set; }

		public void SkipPressed()
		{
			Skipped = true;
		}

		public void Reset()
		{
			Skipped = false;
		}

		public void Show()
		{
			gameObject.SetActive(true);
			Reset();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
