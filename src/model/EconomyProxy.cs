using PureMVC.Patterns;
using model.vo;

namespace model{
	/// <summary>
	/// Holds the brick balance; every change goes through SetBricks so an "economy_changed"
	/// notification is always sent.
	/// </summary>
	public class EconomyProxy : Proxy{

		public new const string NAME = "EconomyProxy";

		public int currentBricks { get; set; }



		public EconomyProxy():base(NAME){
		}

		/*--------------------------------------------------------------------------------*/
		#region [ public methods ]
			/// <summary>
            /// Remove a number of bricks from the currentBricks amount.
            /// </summary>
            /// <param name="amount">Amount to remove.</param>
			public void UseBricks(int amount){
				// No lower bound is applied, so the balance can become negative.
				SetBricks(currentBricks - amount);
			}

            /// <summary>
            /// Add a number of bricks to the currentBricks amount.
            /// </summary>
            /// <param name="amount">Amount to add.</param>
            public void AddBricks(int amount){
                SetBricks(currentBricks + amount);

                // Only added bricks count toward collection achievements; spending or SetBricks
                // leaves that total unchanged.
                Facade.RetrieveProxy<AchivementProxy>().AddBricksCollected(amount);
            }

			/// <summary>
            /// Set the amount of brick. 
            /// EconomyVO data consists of the amount of brick before and after.
            /// </summary>
            /// <param name="amount">New amount.</param>
            public void SetBricks(int amount){
				// The old value must be captured before assigning, because the notification
				// reports both before and after amounts.
				int old = currentBricks;
				currentBricks = amount;
				SendEconomyChangeNotification(old);
			}

		#endregion
		/*================================================================================*/

		/*--------------------------------------------------------------------------------*/
		#region [ private methods ]
			// sends notification for all commands following the amount changing.
			void SendEconomyChangeNotification(int old){
				EconomyVO values = new EconomyVO();
				values.brickAmountBefore = old;
				values.brickAmountNow = currentBricks;
				SendNotification("economy_changed", values);
			}
		#endregion
		/*================================================================================*/
	}
}
