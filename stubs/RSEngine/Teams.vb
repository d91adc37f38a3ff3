' Part of the engine stand-in: its Message Teams page. The page here has no window, and is sent as it opens: to the
' first channel of the first team the add-in listed (storage teamsInfo), it posts the cells the add-in lists for the
' workbook (SimTeamsCells once it has simulation results, else TeamsCells; the checked ones, else all), each with its
' value (the mean of its last simulation's trials where it has trials): with useReport as a report workbook
' (SendTeamsReport, which the model service builds from {"title", "rows": [[name, value], ...]}), else as a message
' (SendTeamsMessage), through the page when the add-in asks for it (storage teamsPagePost). The page stays open until
' the add-in closes it (teamsClose); meanwhile it performs the add-in's posts (teamsPost) as the page's script does.
Namespace RSEngine

    Partial Public Class Resources

        ''' <summary>Whether the Message Teams page is open.</summary>
        Private _teamsPage As Boolean

        Public Function ShowMessageTeamsDialog() As String
            Dim team = CType(Newtonsoft.Json.Linq.JArray.Parse(If(getStorage("teamsInfo"), "[]")), IEnumerable(Of Object)).
                Cast(Of Newtonsoft.Json.Linq.JToken)().FirstOrDefault(Function(t) t("channels").Any())
            If team Is Nothing Then Return ""
            Dim channel = team("channels")(0)
            Dim wb As Object = Application.ActiveWorkbook
            Dim cells As String = CStr(CallByName(AddIn, If(SimPerformed(wb), "SimTeamsCells", "TeamsCells"), CallType.Method))
            Dim leaves = If(cells = "", Enumerable.Empty(Of Newtonsoft.Json.Linq.JToken)(),
                Newtonsoft.Json.Linq.JObject.Parse(cells).SelectTokens("$..items[?(@.value)]").ToList())
            If leaves.Any(Function(l) CBool(l("checked"))) Then leaves = leaves.Where(Function(l) CBool(l("checked"))).ToList()
            Dim rows = leaves.Select(Function(l)
                                         Dim t = TrialsAt(CStr(l("value")))
                                         Dim v As Object = If(t IsNot Nothing AndAlso t.Length > 0, New Statistics(t).MeanValue, Application.get_Range(CStr(l("value"))).Value2)
                                         Return New Newtonsoft.Json.Linq.JArray(CStr(l("name")), v)
                                     End Function).ToList()
            Dim html = Function(r As Newtonsoft.Json.Linq.JArray) "<tr><td>" & Net.WebUtility.HtmlEncode(CStr(r(0))) & "</td><td>" & Net.WebUtility.HtmlEncode(CStr(r(1))) & "</td></tr>"
            Dim content = "<p>" & Net.WebUtility.HtmlEncode(CStr(wb.Name)) & "</p><table>" & String.Concat(rows.Select(html)) & "</table>"
            _teamsPage = getStorage("teamsPagePost") = "1"
            Dim spec As New Newtonsoft.Json.Linq.JObject From {{"teamId", team("id")}, {"channelId", channel("id")}, {"channelName", channel("name")},
                {"msgData", New Newtonsoft.Json.Linq.JObject From {{"content", content}, {"pagePost", _teamsPage}}}}
            If getStorage("useReport") = "true" Then
                Dim data As New Newtonsoft.Json.Linq.JObject From {{"title", CStr(wb.Name)}, {"rows", New Newtonsoft.Json.Linq.JArray(rows)}}
                CallByName(AddIn, "SendTeamsReport", CallType.Method, spec.ToString(), data.ToString(), getStorage("teamsAccessToken"), IO.Path.GetFileNameWithoutExtension(CStr(wb.Name)))
            Else
                CallByName(AddIn, "SendTeamsMessage", CallType.Method, spec.ToString(), Nothing, Nothing)
            End If
            While _teamsPage
                Windows.Forms.Application.DoEvents()
                Threading.Thread.Sleep(20)
            End While
            Return ""
        End Function

        ''' <summary>The add-in's requests to the open page (False when none is open): teamsPost is posted to its url with
        ''' its token and body, and the answer handed to the add-in's TeamsPosted as {"ok", "status", "body"};
        ''' teamsClose closes the page.</summary>
        Public Function PostToXlmPage(json As String) As Boolean
            If Not _teamsPage Then Return False
            Dim msg = Newtonsoft.Json.Linq.JObject.Parse(json)
            Select Case CStr(msg("func"))
                Case "teamsClose"
                    _teamsPage = False
                Case "teamsPost"
                    Dim request = DirectCast(Net.WebRequest.Create(CStr(msg("url"))), Net.HttpWebRequest)
                    request.Method = "POST"
                    request.ContentType = "application/json"
                    request.Headers("Authorization") = "Bearer " & CStr(msg("token"))
                    Dim bytes = Text.Encoding.UTF8.GetBytes(CStr(msg("body")))
                    Using w = request.GetRequestStream()
                        w.Write(bytes, 0, bytes.Length)
                    End Using
                    Dim answer As Net.HttpWebResponse
                    Try
                        answer = DirectCast(request.GetResponse(), Net.HttpWebResponse)
                    Catch ex As Net.WebException When ex.Response IsNot Nothing
                        answer = DirectCast(ex.Response, Net.HttpWebResponse)
                    End Try
                    Dim status As Integer = CInt(answer.StatusCode)
                    Using r As New IO.StreamReader(answer.GetResponseStream())
                        Dim reply As New Newtonsoft.Json.Linq.JObject From {{"ok", status < 300}, {"status", status}, {"body", r.ReadToEnd()}}
                        CallByName(AddIn, "TeamsPosted", CallType.Method, reply.ToString())
                    End Using
            End Select
            Return True
        End Function
    End Class

End Namespace
