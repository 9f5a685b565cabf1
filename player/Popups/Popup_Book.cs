/*
 * Builds the book popup from the reflected layout plus eight book cells, and gives each cell's
 * lock object a "book_lock" sprite.
 */
using UnityEngine;

public static partial class Layouts
{
    static GameObject PopupBook()
    {
        return Host.Template(() =>
        {
            Popup_Book popup = Layout.Scene<Popup_Book>("Popup_Book");
            popup.books = Layout.Many<Cell_OneBook>(popup, "book", 8);
            foreach (Cell_OneBook book in popup.books)
            {
                book.obj_locked.AddComponent<UISprite>().spriteName = "book_lock";
            }
            return popup.gameObject;
        });
    }
}
