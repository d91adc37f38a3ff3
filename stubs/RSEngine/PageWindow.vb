' Stands in for the native engine's web-page host: a window showing the add-in's reply to a page request
' (the JSON the page would load), with a button that asks again; and its item-properties panel (SolverItemProps).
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
            ' The window's text box lays out long text slowly: a long reply shows its start.
            _text.Text = handler & "(" & request & ")" & System.Environment.NewLine & System.Environment.NewLine &
                If(reply.Length > 20000, reply.Substring(0, 20000) & " ...", reply)
            Controls.Add(_text)
        End Sub
    End Class

End Namespace

Namespace RSEngine

    ''' <summary>Stands in for the engine's item-properties panel: a child window of the add-in's control that lists
    ''' the statistics of the last simulation's trials at ItemAddress.</summary>
    Public Class SolverItemProps
        Private ReadOnly _engine As Resources
        Private ReadOnly _text As New TextBox() With {.Multiline = True, .ReadOnly = True, .ScrollBars = ScrollBars.Vertical}

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        Public Property ItemAddress As String = ""
        Public Property ItemType As Integer
        Public Property FirstColumnWidth As Integer
        Public Property HierBtnVisible As Boolean
        Public Property ABCBtnVisible As Boolean

        Public Sub Create(hwnd As Long)
            Control.FromHandle(New IntPtr(hwnd)).Controls.Add(_text)
        End Sub

        Public Sub HandleZoom(value As Boolean)
        End Sub

        Public Property Visible As Boolean
            Get
                Return _text.Visible
            End Get
            Set(value As Boolean)
                _text.Visible = value
            End Set
        End Property

        Public Sub Repos(x As Integer, y As Integer, w As Integer, h As Integer)
            _text.SetBounds(x, y, w, h)
        End Sub

        Public Sub Resize(w As Integer, h As Integer)
            _text.Size = New Drawing.Size(w, h)
        End Sub

        Public Sub Refresh()
            Dim t As Double() = If(ItemAddress = "", Nothing, _engine.TrialsAt(ItemAddress))
            If t Is Nothing OrElse t.Length = 0 Then
                _text.Text = ItemAddress
                Return
            End If
            Dim s As New Statistics(t)
            Dim lines As New List(Of String) From {ItemAddress, "Trials" & vbTab & s.NumValues, "Mean" & vbTab & s.MeanValue,
                "Std. dev." & vbTab & Math.Sqrt(s.VarianceValue)}
            For Each p In New Double() {0, 5, 50, 95, 100}
                lines.Add("P" & p & vbTab & s.PercentileValue(p))
            Next
            _text.Lines = lines.ToArray()
        End Sub

        Public Sub Dispose()
            _text.Dispose()
        End Sub
    End Class

End Namespace
