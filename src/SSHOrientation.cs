/*
 * Two layout orientations, portrait and landscape, as enum values.
 */
using UnityEngine;
using UnityEngine.UI;


public enum SSHOrientation
{
    portrait, landscape
}
