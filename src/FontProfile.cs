/*
 * Holds three UI font references: reference, Latin and Cyrillic.
 */
using UnityEngine;

public class FontProfile : ScriptableObject {
    public UIFont ReferenceFont;
    public UIFont LatinFont;
    public UIFont CyrillicFont;
}
