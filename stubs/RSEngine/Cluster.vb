' Part of the engine stand-in: the cluster settings the add-in reads and writes (Environment), kept for the current
' user in the registry as the Solver Server list is, with whether cluster runs are enabled; and the loading of the
' result files a cluster run leaves on its share (Solver.Load, see Model.vb).
Imports Microsoft.Win32

Namespace RSEngine

    Public Class Environment
        Private Const KeyPath As String = "Software\TeldazoSystems\AnalyticSolverPlatform\Cluster"

        Private Shared Function Read(name As String, dflt As Object) As Object
            Using k = Registry.CurrentUser.OpenSubKey(KeyPath)
                Return If(k Is Nothing, dflt, k.GetValue(name, dflt))
            End Using
        End Function

        Private Shared Sub Write(name As String, value As Object)
            Using k = Registry.CurrentUser.CreateSubKey(KeyPath)
                k.SetValue(name, value)
            End Using
        End Sub

        ''' <summary>Whether the settings offer cluster runs (the Enabled value, 1 for yes).</summary>
        Friend Shared ReadOnly Property Enabled As Boolean
            Get
                Return CInt(Read("Enabled", 0)) <> 0
            End Get
        End Property

        Public Property ClusterHeadNode As String
            Get
                Return CStr(Read("HeadNode", ""))
            End Get
            Set(value As String)
                Write("HeadNode", value)
            End Set
        End Property

        Public Property ClusterLoginName As String
            Get
                Return CStr(Read("LoginName", ""))
            End Get
            Set(value As String)
                Write("LoginName", value)
            End Set
        End Property

        Public Property ClusterPassword As String
            Get
                Return CStr(Read("Password", ""))
            End Get
            Set(value As String)
                Write("Password", value)
            End Set
        End Property

        ''' <summary>The folder the workbook is copied to and the runs leave their result files in.</summary>
        Public Property ClusterSharePath As String
            Get
                Return CStr(Read("SharePath", ""))
            End Get
            Set(value As String)
                Write("SharePath", value)
            End Set
        End Property

        Public Property ClusterNodeGroup As String
            Get
                Return CStr(Read("NodeGroup", ""))
            End Get
            Set(value As String)
                Write("NodeGroup", value)
            End Set
        End Property

        Public Property ClusterUnits As Integer
            Get
                Return CInt(Read("Units", 0))
            End Get
            Set(value As Integer)
                Write("Units", value)
            End Set
        End Property

        Public Property ClusterUnitsMin As Integer
            Get
                Return CInt(Read("UnitsMin", 1))
            End Get
            Set(value As Integer)
                Write("UnitsMin", value)
            End Set
        End Property

        Public Property ClusterUnitsMax As Integer
            Get
                Return CInt(Read("UnitsMax", 1))
            End Get
            Set(value As Integer)
                Write("UnitsMax", value)
            End Set
        End Property

        ''' <summary>Whether the runs go through the spreadsheet service (1) or the engine's own (0).</summary>
        Public Property ClusterUseExcel As Boolean
            Get
                Return CInt(Read("UseExcel", 0)) <> 0
            End Get
            Set(value As Boolean)
                Write("UseExcel", If(value, 1, 0))
            End Set
        End Property
    End Class

End Namespace
