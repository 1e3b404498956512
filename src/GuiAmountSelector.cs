/*
 * Implements a stepper for an integer held in a RefInt, with optional percentage display,
 * progressive step sizes, wrap-around, and an "infinity" value represented by int.MaxValue. onPlus
 * and onMinus move the value between mMin and mMax, setText parses typed input, and getText
 * formats the value back for display. The change callback fires on step changes and on accepted
 * typed values, but not on loop wraps, unparsable text or setCurrent.
 */
using UnityEngine;

namespace Planetbase
{
   public class GuiAmountSelector : GuiWindowItem
   {
      /// <summary>
      /// Flags are bits combined with | into the constructor's flags argument and tested with
      /// hasFlag.
      /// </summary>
      public const int FlagShowPercentages = 1 << 0;
      public const int FlagHasInfinity = 1 << 1;
      public const int FlagProgressiveStep = 1 << 2;
      public const int FlagLoop = 1 << 3;
      public static class EFlag { public const int ShowMax = FlagShowPercentages; }

      public GuiAmountSelector(int min, int max, int step, RefInt value, GuiDefinitions.Callback changeCallback = null, int flags = 0)
      {
         mMin = min;
         mMax = max;
         mStep = step;
         mCurrent = value;
         mChangeCallback = changeCallback;
         mFlags = flags;
      }

      public void onMinus()
      {
         // Back from infinity to the maximum.
         if(mCurrent.get() == int.MaxValue)
         {
            mCurrent.set(mMax);
            if (mChangeCallback != null)
               mChangeCallback(this);
         }
         else if (mCurrent.get() > mMin)
         {
            // The progressive step depends on the value before the change: at or below 5 subtract
            // 1, up to 50 subtract 5, otherwise subtract 10; e.g. 55 goes to 45 and 6 goes to 1.
            if(hasFlag(FlagProgressiveStep))
            {
               if(mCurrent.get() <= 5)
               {
                  mCurrent.set(mCurrent.get() - 1);
               }
               else if(mCurrent.get() <= 50)
               {
                  mCurrent.set(mCurrent.get() - 5);
               }
               else
               {
                  mCurrent.set(mCurrent.get() - 10);
               }
            }
            else
            {
               mCurrent.set(mCurrent.get() - mStep);
            }
            if (mChangeCallback != null)
               mChangeCallback(this);

         }
         // Loop to end.
         else if (mCurrent.get() == mMin && hasFlag(FlagLoop))
         {
            // Wrapping from the minimum lands on the infinity sentinel and, unlike the other
            // branches, does not invoke the change callback.
            mCurrent.set(int.MaxValue);
         }
      }

      public void onPlus()
      {
         // int.MaxValue is never below mMax here unless mMax is int.MaxValue itself, so from
         // infinity control falls through to the loop and infinity branches.
         if (mCurrent.get() < mMax)
         {
            if(hasFlag(FlagProgressiveStep))
            {
               // The thresholds use strict comparisons, so 4 becomes 5, 5 becomes 10 and 50
               // becomes 60.
               if(mCurrent.get() < 5)
               {
                  mCurrent.set(mCurrent.get() + 1);
               }
               else if(mCurrent.get() < 50)
               {
                  mCurrent.set(mCurrent.get() + 5);
               }
               else
               {
                  mCurrent.set(mCurrent.get() + 10);
               }
            }
            else
            {
               mCurrent.set(mCurrent.get() + mStep);
            }
            if (mChangeCallback != null)
               mChangeCallback(this);

         }
         // Loop to start.
         else if(mCurrent.get() == int.MaxValue && hasFlag(FlagLoop))
         {
            mCurrent.set(mMin);
         }
         // Go to infinity.
         else if(hasFlag(FlagHasInfinity))
         {
            mCurrent.set(int.MaxValue);
            if(mChangeCallback != null)
               mChangeCallback(this);
         }
      }

      public void setText(string text)
      {
         int amount = 0;
         // Replacing '%' with a space lets "50%" parse, since int.TryParse accepts surrounding
         // whitespace.
         text = text.Replace('%', ' ');
         if(int.TryParse(text, out amount))
         {
            // Values out of range, or equal to the current one, are dropped without a callback.
            if (amount >= mMin && amount <= mMax && amount != mCurrent.get())
            {
               mCurrent.set(amount);
               if (mChangeCallback != null)
                  mChangeCallback(this);
            }
         }
         else
         {
            // Unparsable text, including an empty string or the localized infinity label, sets 0
            // directly, bypassing the range check and the callback.
            mCurrent.set(0);
         }
      }

      public string getText()
      {
         if(mCurrent.get() == int.MaxValue)
         {
            return StringList.get("infinity");
         }

         string text = mCurrent.get().ToString();
         if (hasFlag(FlagShowPercentages))
            text += "%";

         return text;
      }

      public int getCurrent()
      {
         return mCurrent.get();
      }

      public void setCurrent(int current)
      {
         // Writes straight through with no range check and no callback.
         mCurrent.set(current);
      }

      public void setTooltip(string tooltip)
      {
         mTooltip = tooltip;
      }

      public string getTooltip()
      {
         return mTooltip;
      }

      public bool hasFlag(int flag)
      {
         return (mFlags & flag) != 0;
      }

      GuiDefinitions.Callback mChangeCallback = null;

      int mMin;
      int mMax;
      int mStep = 5;
      RefInt mCurrent;
      string mTooltip = null;
      int mFlags = 0;
   }
}
