<?xml version="1.0" encoding="utf-8"?>
<!-- Shows a diff result, as DiffEngine.ToXml writes it, as a page: one table per set, one row per
     item with the state and description of each of the four categories. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:template match="/MpDiff">
		<html>
			<head><title>MpDiff result</title></head>
			<body>
				<xsl:for-each select="set">
					<h2><xsl:value-of select="@name"/></h2>
					<table border="1">
						<tr><th>ID</th><th>Name</th><th>Functional</th><th>Informational</th><th>Organizational</th><th>Deployment</th></tr>
						<xsl:for-each select="item">
							<tr>
								<td><xsl:value-of select="@id"/></td>
								<td><xsl:value-of select="name"/></td>
								<xsl:apply-templates select="funcStatus"/>
								<xsl:apply-templates select="infoStatus"/>
								<xsl:apply-templates select="orgStatus"/>
								<xsl:apply-templates select="deployStatus"/>
							</tr>
						</xsl:for-each>
					</table>
				</xsl:for-each>
			</body>
		</html>
	</xsl:template>
	<xsl:template match="funcStatus|infoStatus|orgStatus|deployStatus">
		<td><xsl:value-of select="state"/><pre><xsl:value-of select="desc"/></pre></td>
	</xsl:template>
</xsl:stylesheet>
