/*
 * A song button with no behaviour beyond the base sounds.
 */
using UnityEngine;

public  class SongButtonCommunity : SongButton {

}
