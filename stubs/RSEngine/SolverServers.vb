' Stands in for the native engine's Solver Server objects that the add-in reaches by name (RSE/SolverServers.cs):
' one server's connection settings, and the list of configured servers with the default one, kept for the current
' user in the registry, so every change made through the list is there the next time the engine starts; with it the
' certificates registered for this machine, by server address and port, so any object for that server reads them.
Imports Microsoft.Win32

Namespace RSEngine

    ''' <summary>One server's connection settings; Index is its place in the list (-1 until it is added).</summary>
    Public Class SolverServer
        Friend _name As String = "", _address As String = "", _userId As String = "", _token As String = ""
        Friend _port As Integer, _type As Integer, _pollingInterval As Integer, _promptUser As Integer
        Friend _index As Integer = -1
        ''' <summary>The list holding this server; a change to a listed server is saved with the list.</summary>
        Friend _owner As SolverServerCollection

        Private Sub Changed()
            If _owner IsNot Nothing Then _owner.Save()
        End Sub

        Public Property Name As String
            Get
                Return _name
            End Get
            Set(value As String)
                _name = value : Changed()
            End Set
        End Property

        Public Property Address As String
            Get
                Return _address
            End Get
            Set(value As String)
                _address = value : Changed()
            End Set
        End Property

        Public Property UserId As String
            Get
                Return _userId
            End Get
            Set(value As String)
                _userId = value : Changed()
            End Set
        End Property

        Public Property Token As String
            Get
                Return _token
            End Get
            Set(value As String)
                _token = value : Changed()
            End Set
        End Property

        Public Property Port As Integer
            Get
                Return _port
            End Get
            Set(value As Integer)
                _port = value : Changed()
            End Set
        End Property

        Public Property Type As Integer
            Get
                Return _type
            End Get
            Set(value As Integer)
                _type = value : Changed()
            End Set
        End Property

        Public Property PollingInterval As Integer
            Get
                Return _pollingInterval
            End Get
            Set(value As Integer)
                _pollingInterval = value : Changed()
            End Set
        End Property

        Public Property PromptUser As Integer
            Get
                Return _promptUser
            End Get
            Set(value As Integer)
                _promptUser = value : Changed()
            End Set
        End Property

        Public ReadOnly Property Index As Integer
            Get
                Return _index
            End Get
        End Property

        ''' <summary>The certificates registered for this machine, a value per server address and port.</summary>
        Private Const CertificatesKey As String = "HKEY_CURRENT_USER\Software\TeldazoSystems\AnalyticSolverPlatform\SolverCertificates"

        ''' <summary>The client certificate registered for this machine on the server at Address:Port; "" when none is.</summary>
        Public ReadOnly Property Certificate As String
            Get
                Return CStr(If(Registry.GetValue(CertificatesKey, _address & ":" & _port, ""), ""))
            End Get
        End Property

        ''' <summary>What the server answered to the last Ping.</summary>
        Private _service As SolverService

        Public ReadOnly Property Service As SolverService
            Get
                If _service Is Nothing Then Throw New InvalidOperationException("The server has not been reached yet.")
                Return _service
            End Get
        End Property

        ''' <summary>Asks the server at Address:Port over HTTP: it is up when it answers at all.</summary>
        Public Sub Ping()
            Using answer = Ask("GET", "/", Nothing)
                _service = New SolverService(If(answer.Server = "", _address, answer.Server), answer.ProtocolVersion.Major,
                                             CInt(answer.StatusCode) & " " & answer.StatusDescription, Certificate <> "")
            End Using
        End Sub

        ''' <summary>Sends the user's id, the certificate's name and its days to the server; a certificate it accepts is
        ''' kept for this machine and this server's address and port, and any other answer is reported.</summary>
        Public Sub CertRegister(strUID As String, strPWD As String, strName As String, nDays As Integer)
            Dim body As String = "{""userId"":" & Resources.JsonString(strUID) & ",""name"":" & Resources.JsonString(strName) & ",""days"":" & nDays & "}"
            Using answer = Ask("POST", "/certificates", body)
                If CInt(answer.StatusCode) >= 300 Then
                    Using r As New IO.StreamReader(answer.GetResponseStream())
                        Throw New InvalidOperationException("The server did not register the certificate (" & CInt(answer.StatusCode) & "): " & r.ReadToEnd())
                    End Using
                End If
            End Using
            Registry.SetValue(CertificatesKey, _address & ":" & _port, strName)
        End Sub

        Private Function Ask(method As String, path As String, body As String) As Net.HttpWebResponse
            Dim request = DirectCast(Net.WebRequest.Create("http://" & _address & ":" & _port & path), Net.HttpWebRequest)
            request.Method = method
            request.Timeout = 10000
            If body IsNot Nothing Then
                request.ContentType = "application/json"
                Dim bytes = Text.Encoding.UTF8.GetBytes(body)
                Using w = request.GetRequestStream()
                    w.Write(bytes, 0, bytes.Length)
                End Using
            End If
            Try
                Return DirectCast(request.GetResponse(), Net.HttpWebResponse)
            Catch ex As Net.WebException When ex.Response IsNot Nothing
                Return DirectCast(ex.Response, Net.HttpWebResponse)
            Catch ex As Net.WebException
                Throw New InvalidOperationException("The server " & _address & ":" & _port & " does not answer: " & ex.Message)
            End Try
        End Function

        Friend Function Copy() As SolverServer
            Dim s = DirectCast(MemberwiseClone(), SolverServer)
            s._owner = Nothing
            Return s
        End Function
    End Class

    ''' <summary>The configured servers, in order, and the default one (-1: none); each change is saved at once.</summary>
    Public Class SolverServerCollection
        Private Const KeyPath As String = "Software\TeldazoSystems\AnalyticSolverPlatform\SolverServers"
        Private ReadOnly _servers As New List(Of SolverServer)
        Private _default As Integer = -1

        Friend Sub New()
            Load()
        End Sub

        Public ReadOnly Property Count As Integer
            Get
                Return _servers.Count
            End Get
        End Property

        ''' <summary>A server by its place in the list, or by its name.</summary>
        Default Public ReadOnly Property Item(Index As Object) As SolverServer
            Get
                If TypeOf Index Is String Then
                    Dim s = _servers.Find(Function(x) String.Compare(x.Name, CStr(Index), True) = 0)
                    If s Is Nothing Then Throw New ArgumentException("No server is named " & CStr(Index) & ".")
                    Return s
                End If
                Return _servers(CInt(Index))
            End Get
        End Property

        Public Property [Default] As Integer
            Get
                Return _default
            End Get
            Set(value As Integer)
                If value < -1 OrElse value >= _servers.Count Then Throw New ArgumentOutOfRangeException("Default")
                _default = value
                Save()
            End Set
        End Property

        ''' <summary>Adds a copy of the server at the end; its place in the list.</summary>
        Public Function Add(Server As Object) As Integer
            Insert(_servers.Count, Server)
            Return _servers.Count - 1
        End Function

        Public Sub Insert(Index As Integer, Server As Object)
            Dim s = DirectCast(Server, SolverServer)
            If String.IsNullOrEmpty(s.Name) Then Throw New ArgumentException("A server needs a name.")
            If _servers.Exists(Function(x) String.Compare(x.Name, s.Name, True) = 0) Then
                Throw New ArgumentException("A server named " & s.Name & " is already set up.")
            End If
            _servers.Insert(Index, s.Copy())
            If _default >= Index Then _default += 1
            Save()
        End Sub

        Public Sub Remove(Index As Object)
            Dim i As Integer = Item(Index).Index
            _servers(i)._owner = Nothing
            _servers.RemoveAt(i)
            If _default = i Then
                _default = -1
            ElseIf _default > i Then
                _default -= 1
            End If
            Save()
        End Sub

        Public Sub Clear()
            For Each s In _servers : s._owner = Nothing : Next
            _servers.Clear()
            _default = -1
            Save()
        End Sub

        ' The list is kept as one subkey per server, named by its place, and the default's place.

        Private Sub Load()
            Using key = Registry.CurrentUser.OpenSubKey(KeyPath)
                If key Is Nothing Then Return
                Dim n As Integer = CInt(key.GetValue("Count", 0))
                For i = 0 To n - 1
                    Using k = key.OpenSubKey(i.ToString())
                        If k Is Nothing Then Continue For
                        _servers.Add(New SolverServer With {
                            ._name = CStr(k.GetValue("Name", "")), ._address = CStr(k.GetValue("Address", "")),
                            ._userId = CStr(k.GetValue("UserId", "")), ._token = CStr(k.GetValue("Token", "")),
                            ._port = CInt(k.GetValue("Port", 0)), ._type = CInt(k.GetValue("Type", 0)),
                            ._pollingInterval = CInt(k.GetValue("PollingInterval", 0)), ._promptUser = CInt(k.GetValue("PromptUser", 0))})
                    End Using
                Next
                _default = CInt(key.GetValue("Default", -1))
                If _default >= _servers.Count Then _default = -1
            End Using
            Renumber()
        End Sub

        Friend Sub Save()
            Renumber()
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, False)
            Using key = Registry.CurrentUser.CreateSubKey(KeyPath)
                key.SetValue("Count", _servers.Count)
                key.SetValue("Default", _default)
                For Each s In _servers
                    Using k = key.CreateSubKey(s.Index.ToString())
                        k.SetValue("Name", s.Name) : k.SetValue("Address", s.Address)
                        k.SetValue("UserId", If(s.UserId, "")) : k.SetValue("Token", If(s.Token, ""))
                        k.SetValue("Port", s.Port) : k.SetValue("Type", s.Type)
                        k.SetValue("PollingInterval", s.PollingInterval) : k.SetValue("PromptUser", s.PromptUser)
                    End Using
                Next
            End Using
        End Sub

        Private Sub Renumber()
            For i = 0 To _servers.Count - 1
                _servers(i)._index = i
                _servers(i)._owner = Me
            Next
        End Sub
    End Class

    ''' <summary>A server's service as it answered a Ping: its name, protocol version, the status it gave and whether
    ''' this machine holds a certificate for it.</summary>
    Public Class SolverService
        Friend Sub New(name As String, version As Integer, description As String, certified As Boolean)
            Me.Name = name : Me.Version = version : Me.Description = description : Me.Certified = certified
        End Sub

        Public ReadOnly Property Name As String
        Public ReadOnly Property Version As Integer
        Public ReadOnly Property OS As String = ""
        Public ReadOnly Property Description As String
        Public ReadOnly Property Certified As Boolean
    End Class

End Namespace
