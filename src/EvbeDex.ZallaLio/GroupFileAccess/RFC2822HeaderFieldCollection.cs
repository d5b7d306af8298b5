namespace EvbeDex.ZallaLio.GroupFileAccess
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using EvbeDex.Standards;

    /// <summary>
    /// Strongly typed collection of rfc2822 header fields.
    /// </summary>
    public class RFC2822HeaderFieldCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Delegate for tracking if collection has been modified.
        /// </summary>
        public FieldCollectionModifiedDelegate collectionModifiedEvent;

        /// <summary>
        /// Adds a part to the collection.
        /// </summary>
        /// <param name="part">The part to add.</param>
        /// <returns>The index of the part.</returns>
        public int Add(RFC2822HeaderField part)
        {
            // Add raises the event before the item is added, while Insert and Remove raise it
            // after the change.
            if (collectionModifiedEvent != null)
                collectionModifiedEvent();

            return List.Add(part);
        }

        /// <summary>
        /// Inserts a part into the collection at a specified index.
        /// </summary>
        /// <param name="index">The index of where to place the part.</param>
        /// <param name="part">The part to insert.</param>
        public void Insert(int index, RFC2822HeaderField part)
        {
            List.Insert(index, part);

            if (collectionModifiedEvent != null)
                collectionModifiedEvent();
        }

        /// <summary>
        /// Removes a part from the collection.
        /// </summary>
        /// <param name="part">The part to remove.</param>
        public void Remove(RFC2822HeaderField part)
        {
            List.Remove(part);

            if (collectionModifiedEvent != null)
                collectionModifiedEvent();
        }

        /// <summary>
        /// Determines if the collection contains a part.
        /// </summary>
        /// <param name="part">The part to check against.</param>
        /// <returns>True if the collection contains the part, false otherwise.</returns>
        public bool Contains(RFC2822HeaderField part)
        {
            return (List.Contains(part));
        }

        /// <summary>
        /// Gets the index of a given part.
        /// </summary>
        /// <param name="part">The header field to check for.</param>
        /// <returns>The index of the part, or -1 if the part is not in the collection.</returns>
        public int IndexOf(RFC2822HeaderField part)
        {
            return List.IndexOf(part);
        }

        /// <summary>
        /// Copies the parts in the collection to an RFC2822 header field array.
        /// </summary>
        /// <param name="array">The array to copy parts to.</param>
        /// <param name="index">The index to start the copy.</param>
        public void CopyTo(RFC2822HeaderField[] array, int index)
        {
            List.CopyTo(array, index);

            // Copying out of the collection does not change it, yet it still raises the modified
            // event.
            if (collectionModifiedEvent != null)
                collectionModifiedEvent();
        }

        /// <summary>
        /// Gets or sets a part in the collection
        /// </summary>
        public RFC2822HeaderField this[int index]
        {
            get
            {
                return (RFC2822HeaderField)List[index];
            }
            // Setting an item by index does not raise the modified event.
            set
            {
                // Use the set method defined by CollectionBase.
                List[index] = value;
            }
        }
    }
}
