<%@ Page language="c#" Codebehind="Wait.aspx.cs" AutoEventWireup="false" Inherits="MyTunesCS.Wait" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>MyTunes - Scanning</title>
	</HEAD>
	<body>
		<h2>Scanning songs, please wait...</h2>
		<p id="status"></p>
		<script type="text/javascript">
			function poll() {
				var request = new XMLHttpRequest();
				request.open("GET", "ScanStatus.aspx?time=" + new Date().getTime(), true);
				request.onreadystatechange = function () {
					if (request.readyState != 4)
						return;
					document.getElementById("status").innerHTML = request.responseText.substring(1);
					if (request.responseText.charAt(0) == "1")
						location.href = "ScanResults.aspx";
					else
						setTimeout(poll, 1000);
				};
				request.send(null);
			}
			poll();
		</script>
	</body>
</HTML>
