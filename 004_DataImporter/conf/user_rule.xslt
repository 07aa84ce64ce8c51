<?xml version="1.0" encoding="utf-8"?>
<!-- XML rule file: user XML <parts><part> with name, material, weight and title lang="xx" becomes
     key=value lines, each object closed by a line "-". -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:template match="/">
    <xsl:for-each select="parts/part">
      <xsl:text>name=</xsl:text><xsl:value-of select="normalize-space(name)"/><xsl:text>&#10;</xsl:text>
      <xsl:text>p:material=</xsl:text><xsl:value-of select="normalize-space(material)"/><xsl:text>&#10;</xsl:text>
      <xsl:text>d:weight=</xsl:text><xsl:value-of select="normalize-space(weight)"/><xsl:text>&#10;</xsl:text>
      <xsl:for-each select="title">
        <xsl:text>title_</xsl:text><xsl:value-of select="@lang"/><xsl:text>=</xsl:text><xsl:value-of select="normalize-space(.)"/><xsl:text>&#10;</xsl:text>
      </xsl:for-each>
      <xsl:text>-&#10;</xsl:text>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
