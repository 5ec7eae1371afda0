/*
 * Immutable section/row pair that compares and hashes by value.
 */
using System;

namespace FipMobile.Utilities
{
   /// <summary>
   /// Describe a unique cell inside a table view.
   /// </summary>
   public class SectionIndex
   {
      public int Section { get; private set; }

      public int Row { get; private set; }

      public SectionIndex( int section, int row )
      {
         this.Section = section;
         this.Row = row;
      }

      /// <summary>
      /// The casts run unchecked, so values above int.MaxValue become negative, which isValid then
      /// rejects.
      /// </summary>
      public SectionIndex( uint section, uint row )
      {
         this.Section = (int) section;
         this.Row = (int) row;
      }

      /// <summary>
      /// True only when both row and section are zero or greater.
      /// </summary>
      public bool isValid()
      {
         return ( this.Row >= 0 && this.Section >= 0 );
      }

      public override string ToString()
      {
         return string.Format( String.Format( "[SectionIndex] = ({0}:{1})", this.Section.ToString(), this.Row.ToString() ), Array.Empty<object>() );
      }

      public override bool Equals( object obj )
      {
         var index = obj as SectionIndex;
         if ( index == null )
            return false;
         return ( this.Section == index.Section && this.Row == index.Row );
      }

      public override int GetHashCode()
      {
         // Sums the two components, so (1,2) and (2,1) share a hash while comparing unequal.
         return ( this.Section.GetHashCode() + this.Row.GetHashCode() );
      }
   }
}
