/*
 * Holds fixed RGB palettes for the player's hat, shirt, pants and moustache and picks a random
 * entry from one of them. The colors are static fields. InitializeLists copies them into one list
 * per part and must run before GetRandomColor, whose lists are null until then. Color is a struct,
 * so each list keeps the values it had at that call, and reassigning a field later changes nothing
 * until InitializeLists runs again.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ClickerFishing
{
    public static class PlayerColorConfig
    {
        /// <summary>
        /// Null has no palette, and GetRandomColor returns Color.clear for it.
        /// </summary>
        public enum ColorType
        {
            Null,
            Hat,
            Shirt,
            Pants,
            Moustache
        }
        #region Colors

        /// <summary>
        /// Components are red, green and blue from 0 to 1; this constructor sets alpha to 1.
        /// </summary>
        public static Color hatGreen = new Color(0.31f, 0.72f, 0.17f);
        public static Color hatTeal = new Color(0.17f, 0.83f, 0.55f);
        public static Color hatBlue = new Color(0.2f, 0.49f, 0.9f);
        public static Color hatPink = new Color(0.96f, 0.39f, 0.88f);
        public static Color hatRed = new Color(0.81f, 0.16f, 0.17f);
        public static Color hatOrange = new Color(1.0f, 0.41f, 0.0f);
        public static Color hatYellow = new Color(1.0f, 0.83f, 0.0f);


        public static Color shirtRed = new Color(0.81f, 0.22f, 0.15f);
        public static Color shirtYellow = new Color(1.0f, 0.73f, 0.0f);
        public static Color shirtGreen = new Color(0.49f, 0.77f, 0.17f);
        public static Color shirtTeal = new Color(0.13f, 0.78f, 0.63f);
        public static Color shirtBlue = new Color(0.1f, 0.58f, 0.88f);
        public static Color shirtPurple = new Color(0.57f, 0.4f, 1.0f);
        public static Color shirtPink = new Color(1.0f, 0.51f, 0.93f);
        public static Color shirtGrey = new Color(0.62f, 0.64f, 0.65f);
        public static Color shirtBlack = new Color(0.25f, 0.29f, 0.25f);


        public static Color pantsLightGrey = new Color(0.77f, 0.77f, 0.77f);
        public static Color pantsMediumGrey = new Color(0.5f, 0.5f, 0.5f);
        public static Color pantsDarkGrey = new Color(0.22f, 0.22f, 0.22f);
        public static Color pantsGreen = new Color(0.32f, 0.57f, 0.28f);
        public static Color pantsBrown = new Color(0.5f, 0.36f, 0.27f);
        public static Color pantsBlue = new Color(0.22f, 0.37f, 0.5f);


        public static Color moustacheBrown = new Color(0.39f, 0.21f, 0.12f);
        public static Color moustacheLightBrown = new Color(0.76f, 0.39f, 0.22f);
        public static Color moustacheOrange = new Color(0.84f, 0.3f, 0.07f);

        #endregion

        #region Lists

        public static List<Color> hatColors;
        public static List<Color> shirtColors;
        public static List<Color> pantsColors;
        public static List<Color> moustacheColors;

        /// <summary>
        /// Builds new lists on every call, so calling it again replaces the entries rather than
        /// duplicating them. The result is 7 hat, 9 shirt, 6 pants and 3 moustache colors.
        /// </summary>
        public static void InitializeLists()
        {
            hatColors = new List<Color>();
            shirtColors = new List<Color>();
            pantsColors = new List<Color>();
            moustacheColors = new List<Color>();

            hatColors.Add(hatGreen);
            hatColors.Add(hatTeal);
            hatColors.Add(hatBlue);
            hatColors.Add(hatPink);
            hatColors.Add(hatRed);
            hatColors.Add(hatOrange);
            hatColors.Add(hatYellow);

            shirtColors.Add(shirtRed);
            shirtColors.Add(shirtYellow);
            shirtColors.Add(shirtGreen);
            shirtColors.Add(shirtTeal);
            shirtColors.Add(shirtBlue);
            shirtColors.Add(shirtPurple);
            shirtColors.Add(shirtPink);
            shirtColors.Add(shirtGrey);
            shirtColors.Add(shirtBlack);

            pantsColors.Add(pantsLightGrey);
            pantsColors.Add(pantsMediumGrey);
            pantsColors.Add(pantsDarkGrey);
            pantsColors.Add(pantsGreen);
            pantsColors.Add(pantsBrown);
            pantsColors.Add(pantsBlue);

            moustacheColors.Add(moustacheBrown);
            moustacheColors.Add(moustacheLightBrown);
            moustacheColors.Add(moustacheOrange);
        }

        #endregion

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Count
        /// - 1; with 7 hat colors it is 0 to 6. Null matches no case and returns Color.clear, which
        /// is transparent.
        /// </summary>
        public static Color GetRandomColor(ColorType type)
        {
            Color newColor = Color.clear;

            switch (type)
            {

                case ColorType.Hat:
                    // random is declared in this case and reused by the later ones, which C#
                    // allows because all cases share the switch block's scope.
                    int random = UnityEngine.Random.Range(0, hatColors.Count);
                    newColor = hatColors[random];
                    break;
                case ColorType.Shirt:
                    random = UnityEngine.Random.Range(0, shirtColors.Count);
                    newColor = shirtColors[random];

                    break;
                case ColorType.Pants:

                    random = UnityEngine.Random.Range(0, pantsColors.Count);
                    newColor = pantsColors[random];

                    break;
                case ColorType.Moustache:
                    random = UnityEngine.Random.Range(0, moustacheColors.Count);
                    newColor = moustacheColors[random];

                    break;
            }
            return newColor;
        }
    }
}
