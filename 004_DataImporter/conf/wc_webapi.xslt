<?xml version="1.0" encoding="utf-8"?>
<!-- Windchill WebAPI: the JSON files of the downloaded ZIP, as XML /root/objects/object, become
     key=value lines, each object closed by a line "-". -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:template match="/">
    <xsl:for-each select="root/objects/object">
      <xsl:text>name=</xsl:text><xsl:value-of select="normalize-space(name)"/><xsl:text>&#10;</xsl:text>
      <xsl:for-each select="number | material">
        <xsl:text>p:</xsl:text><xsl:value-of select="local-name()"/><xsl:text>=</xsl:text><xsl:value-of select="normalize-space(.)"/><xsl:text>&#10;</xsl:text>
      </xsl:for-each>
      <xsl:text>-&#10;</xsl:text>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
