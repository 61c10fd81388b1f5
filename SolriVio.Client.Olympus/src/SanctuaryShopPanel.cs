/*
 * Sanctuary-point shop panel: it answers the base shop panel's hooks with data read from the
 * current character under the Sanctuary shop key. It also checks the refresh price against the
 * character's sanctuary points before any refresh request is sent.
 */
using System.Collections.Generic;

using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Shop panel for the sanctuary shop; every lookup is keyed by ShopType.Sanctuary in the
    /// current character's per-shop dictionaries.
    /// </summary>
    public class SanctuaryShopPanel : BaseShopPanel
    {
        /// <summary>
        /// Checks the refresh price on the client first; when the points fall short, a text notice
        /// is shown and nothing is sent.
        /// </summary>
        protected override void onClickRefresh()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;

            int cost = Formulas.CalcRefreshSanctuaryShopCostSanctuaryPoint( currentCharacter.SanctuaryShopBuyTimes );
            // Equal cost and balance passes the check; only a cost strictly above the balance is
            // refused.
            if( cost > currentCharacter.SanctuaryPoint ) {
                NotifyCore.DisplayTextNotify( "冠军点数不足" );
                return;
            }

            // The request carries only the shop type, cast to int.
            NetworkCore.Instance.Send( RefreshShopItems.Build( (int)ShopType.Sanctuary ) );
        }

        protected override Dictionary<int, ShopItemInfo> getShopSellItems()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;

            // A missing key yields null instead of a dictionary exception; the next-refresh lookup
            // below returns 0 in the same case.
            if( !currentCharacter.ShopSellItems.ContainsKey( ShopType.Sanctuary ) ) {
                return null;
            }

            return currentCharacter.ShopSellItems[ ShopType.Sanctuary ];
        }

        protected override List<int> getShopBuyItems()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;

            if( !currentCharacter.ShopBuyItems.ContainsKey( ShopType.Sanctuary ) ) {
                return null;
            }

            return currentCharacter.ShopBuyItems[ ShopType.Sanctuary ];
        }

        protected override ShopType getShopType()
        {
            return ShopType.Sanctuary;
        }

        protected override int getShopNextRefreshTime()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;

            if( !currentCharacter.ShopNextRefreshTime.ContainsKey( ShopType.Sanctuary ) ) {
                return 0;
            }

            return currentCharacter.ShopNextRefreshTime[ ShopType.Sanctuary ];
        }

        protected override void redrawShopRemainRefreshTime()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            // Shows the sanctuary-point icon and hides the remaining-time label, so the row shows
            // only the cost and the current balance.
            spriteRes.spriteName = "Icon_SanctuaryPoint";
            labelRemainRefresh.gameObject.SetActive( false );
            // The shown cost comes from the sanctuary formula, the same one the gate in
            // onClickRefresh uses.
            labelShopCostGem.text = Formulas.CalcRefreshSanctuaryShopCostSanctuaryPoint( currentCharacter.SanctuaryShopBuyTimes ).ToString();
            labelShopRemainGem.text = string.Format( "(现有{0})", currentCharacter.SanctuaryPoint );
            // Re-aligns the cost row after its label texts change width.
            labelShopCostGem.transform.parent.gameObject.GetComponent<ResourceAlignment>().Reposition();
        }
    }
}
