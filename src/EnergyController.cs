/*
 * Regenerates character energy over time and spends it on demand, keeping one live instance
 * reachable through Instance. Update calls Refresh every frame outside the Playing state. Refresh
 * tops up unlocked characters whose refresh timestamp has passed. UseEnergy spends one point and
 * starts the timer when a character was full. Both write through PlayerData.SaveAndWrite, so
 * energy, refresh timestamps and full-notified flags persist.
 */
using UnityEngine;

public class EnergyController : MonoBehaviour
{
    public static EnergyController Instance { get; private set; }

    public void Refresh ()
	{
		if(TimeController.Instance.b_isAvailable)
        {
			var _charList = PlayerData.Instance.l_charData;
			bool _changed = false;
			for (int i = 0; i < _charList.Count; i++)
			{
				if (!_charList[i].b_locked && _charList[i].i_energyLeft < GameSettings.Instance.GetMaxCharEnergy()) {
					// Catches up several missed intervals in one call: with max 5, energy 3,
					// refresh at 100, interval 60 and now 230, energy goes to 4 then 5 and the
					// refresh time ends at 220, where the max check stops the loop.
					while (TimeController.Instance.d_currentTime > _charList[i].d_energyRefresh && _charList[i].i_energyLeft < GameSettings.Instance.GetMaxCharEnergy()) {
						_changed = true;
						++_charList[i].i_energyLeft;
                        _charList[i].d_energyRefresh += GameSettings.Instance.GetCharEnergyRefreshTime();
				
						if (_charList[i].i_energyLeft == GameSettings.Instance.GetMaxCharEnergy()) {
							_charList[i].b_readyEnergyFullNotified = true;
						}
					}

				}
			}

			// Saving only when something changed avoids writing player data on every frame that
			// Update calls this.
			if (_changed)
            {
				PlayerData.SaveAndWrite();
			}
		}
		


	}

	public void UseEnergy(string _ID){

		CharData _data = PlayerData.Instance.GetCharData (_ID);
		if (_data == null) {
			return;
		}

		if (_data.i_energyLeft <= 0) {
			Debug.LogError ("Not enough energy");
		}

        // A full character has no running timer, so the first spend starts one interval from now,
        // stored as a Unix timestamp to match d_currentTime in Refresh.
        if (_data.i_energyLeft >= GameSettings.Instance.GetMaxCharEnergy ()) {
            _data.d_energyRefresh = Ixnonia.Utils.DateTimeToUnixTimestamp (TimeController.Instance.currentTime.AddSeconds (GameSettings.Instance.GetCharEnergyRefreshTime ()));
		}

		--_data.i_energyLeft;

		PlayerData.SaveAndWrite ();
	}

	//------------------------------------------------------------------------------------------//



	//------------------------------------------------------------------------------------------//


	//------------------------------------------------------------------------------------------//
	public void addListeners (){

	}

	public void removeListeners () {

	}

	//------------------------------------------------------------------------------------------//


    //------------------------------------------------------------------------------------------//
    #region initCode


    private void Awake ()
    {
        Instance = this;
    }

    private void Start ()
    {
        addListeners ();
    }


    private void OnDestroy ()
    {
        removeListeners ();

        Instance = null;
    }



    private void Update ()
    {
        if (GameController.Instance.m_state != GameState.Playing)
        {
            Refresh();
        }



    }

    [ContextMenu ("Debug")]
    private void d_debug ()
    {
    }

    #endregion
    //------------------------------------------------------------------------------------------//
}
