' Part of the engine stand-in: its Message Teams page. The page here is a plain window with no script, sent as it opens:
' to the first channel of the first team the add-in listed (storage teamsInfo), it posts the cells the add-in lists for
' the workbook (SimTeamsCells once it has simulation results, else TeamsCells; the checked ones, else all), each with its
' value (the mean of its last simulation's trials where it has trials): with useReport as a report workbook
' (SendTeamsReport, which the model service builds from {"title", "rows": [[name, value], ...]}), else as a message
' (SendTeamsMessage). No page takes the add-in's posts (PostToXlmPage answers False), so the add-in posts itself.
Namespace RSEngine

    Partial Public Class Resources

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
            Dim spec As New Newtonsoft.Json.Linq.JObject From {{"teamId", team("id")}, {"channelId", channel("id")}, {"channelName", channel("name")},
                {"msgData", New Newtonsoft.Json.Linq.JObject From {{"content", content}, {"pagePost", False}}}}
            If getStorage("useReport") = "true" Then
                Dim data As New Newtonsoft.Json.Linq.JObject From {{"title", CStr(wb.Name)}, {"rows", New Newtonsoft.Json.Linq.JArray(rows)}}
                CallByName(AddIn, "SendTeamsReport", CallType.Method, spec.ToString(), data.ToString(), getStorage("teamsAccessToken"), IO.Path.GetFileNameWithoutExtension(CStr(wb.Name)))
            Else
                CallByName(AddIn, "SendTeamsMessage", CallType.Method, spec.ToString(), Nothing, Nothing)
            End If
            Return ""
        End Function

        Public Function PostToXlmPage(json As String) As Boolean
            Return False
        End Function
    End Class

End Namespace
