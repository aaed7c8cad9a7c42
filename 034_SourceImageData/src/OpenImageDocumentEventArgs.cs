/*
 * Carries the arguments for opening an image document, adding a description to the base arguments
 * and exposing the stored document as a string.
 */
using Bible.Common.Actions;
using System;
using System.Windows.Media.Imaging;

namespace Source.ImageData
{
		public class OpenImageDocumentEventArgs: OpenDocumentEventArgs
		{
				#region Constructors

				public OpenImageDocumentEventArgs(): base()
				{
				}

				public OpenImageDocumentEventArgs(
						Object document,
						String callerName,
						DocumentType documentType,
						String name,
						BitmapImage itemImage,
						String description,
						Object tag):
					base(
						document,
						callerName,
						documentType,
						name,
						itemImage,
						tag,
						true,
						null)
				{
						Description = description;
				}

				#endregion

				#region Public properties

				/// <summary>
				/// The cast requires the stored document to be a string or null; any other object
				/// makes this getter throw InvalidCastException.
				/// </summary>
				public new String Document
				{
						get	{ return (String) base.Document; }
				}

				public String Description { get; private set; }

				#endregion

		}
}
