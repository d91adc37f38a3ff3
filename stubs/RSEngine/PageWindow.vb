' Stands in for the native engine's web-page host: a window showing the add-in's reply to a page request
' (the JSON the page would load), with a button that asks again.
Imports System.Windows.Forms

Namespace RSEngine

    Friend Class PageWindow
        Inherits Form

        Private ReadOnly _text As New TextBox()

        Friend Sub New(title As String, handler As String, request As String, reply As String)
            Text = title
            Width = 900
            Height = 600
            _text.Multiline = True
            _text.ReadOnly = True
            _text.ScrollBars = ScrollBars.Both
            _text.WordWrap = True
            _text.Dock = DockStyle.Fill
            _text.Text = handler & "(" & request & ")" & Environment.NewLine & Environment.NewLine & reply
            Controls.Add(_text)
        End Sub
    End Class

End Namespace
