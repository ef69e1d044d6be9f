/*
 * Adds nothing to its base popup; all behaviour is inherited.
 */
using UnityEngine;

public class ConnectingPopup : TorsatoBasePopup {
}
