/*
 * Connects the page navigator to the inventory panel singleton. Page changes and page numbers are
 * forwarded to InventoryPanel.Instance, which counts as enabled only when it exists and its Enable
 * flag is set.
 */
namespace MainMenu.Inventory
{
    public class InventoryPageNavigator : BasePageNavigator
    {

        public override void NextPage()
        {
            InventoryPanel.Instance.NextPage();            
        }

        public override void PreviousPage()
        {
            InventoryPanel.Instance.PreviousPage();
        }

        protected override bool SourceEnabled
        {
            get { return InventoryPanel.Instance != null && InventoryPanel.Instance.Enable; }
        }

        protected override int CurrentPage
        {
            // The base class reads this only after SourceEnabled has passed, so the instance is
            // present here.
            get { return InventoryPanel.Instance.CurrentPage; }
        }

        protected override int PageCount
        {
            get { return InventoryPanel.Instance.PageCount; }
        }
        
    }}
